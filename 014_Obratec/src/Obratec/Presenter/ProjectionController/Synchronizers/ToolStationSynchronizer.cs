using System;
using System.Collections;

using Obratec.Coordinates;
using Obratec.Logging;
using Obratec.Resources;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Application.LaserEdge.ToolStation;
using Obratec.Application.LaserEdge.ProjectedData;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Application.LaserEdge.Synchronization;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection.Projection3D.Targets;
using Obratec.CoreLaser.Targets;
using Obratec.CoreLaser.Projection.Graphics;
using Obratec.SimpleGraphics3D;
using Obratec.DataBinding;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	/// <summary>
	/// Summary description for ToolStationSynchronizer.
	/// </summary>
	public class ToolStationSynchronizer : SynchronizerBase
	{
		#region Internal Instance Variables
		/// <summary>
		/// NonSerialized keeps the log out of any serialized form.
		/// </summary>
		[NonSerialized]
		private Log vtkLog;

		/// <summary>
		/// Parameterless delegate; EventLoaded carries no sender or arguments.
		/// </summary>
		public delegate void LoadedHandler();
		/// <summary>
		/// Static event: every subscriber is notified for any station and stays referenced until it
		/// unsubscribes.
		/// </summary>
		public static event LoadedHandler EventLoaded;

		private ArrayList _toolPerspectiveSyncs;

		/// <summary>
		/// Resource manager used to look up lasers for the station.
		/// </summary>
		private ResourceManager _laserManager;

		private ToolSynchronizer _toolSync;
		#endregion

		#region Constructors
		public ToolStationSynchronizer(ToolStation toolStation, DisplayContext displayContext, ResourceManager laserManager)
			: base(toolStation, displayContext)
		{
			_laserManager = laserManager;
			_toolPerspectiveSyncs = new ArrayList();
		}
		#endregion

		#region Public Properties

		public ToolStation ToolStation
		{
            get
            {
                return null;
            }
		}

		public DisplayContext DisplayContext
		{
			get
			{
                return null;
            }
		}
			

		#endregion

		#region Protected Methods

		#endregion

		#region Public Methods

		public void BeginDisplayUpdate()
		{
		}

		public void EndDisplayUpdate()
		{
        }

		/// <summary>
		/// Returns null rather than an empty array; callers must check before iterating.
		/// </summary>
		public ToolPerspectiveSynchronizer[] ToolPerspectiveSynchronizers
		{
			get
			{
                return null;
            }
		}

		protected IList ToolPerspectiveSyncs
		{
			get
			{
                return null;
			}
		}

		protected ToolSynchronizer ToolSynchronizer
		{
			get
			{
                return null;
			}
		}	

		#endregion

		#region Context Routines

		/// <summary>
		/// Builds the display context; overridable, paired with ClearContext.
		/// </summary>
		protected virtual void BuildContext()
		{
		}

        /// <summary>
        /// Takes an object so it fits a callback signature such as a thread-pool work item.
        /// </summary>
        public void DoConnectPerspective(Object o)
        {
        }

		protected virtual void ClearContext()
		{
		}

		/// <summary>
		/// Connect and Disconnect must be called in pairs for the same perspective so handlers are
		/// not left attached.
		/// </summary>
		protected virtual void ConnectPerspective(ToolPerspective toolPerspective)
		{
		}

		protected virtual void DisconnectPerspective(ToolPerspective toolPerspective)
		{
        }
		#endregion

		#region Event handling
		/// <summary>
		/// Called by the Model when the synchronized data is changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}

		/// <summary>
		/// Reconnects an existing perspective after it has changed; the body is empty.
		/// </summary>
		public void ReconnectPerspective(ToolPerspective perspective)
		{
		}

		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
		}
		#endregion
		#region Logging
		/// <summary>
		/// Formats the message with args in the style of string.Format; the body is empty, so
		/// nothing is logged.
		/// </summary>
		protected virtual void DebugWriteLine(string message, params object[] args)
		{
		}
		#endregion

		/// <summary>
		/// Returns null; callers must treat null as meaning no deleted perspective.
		/// </summary>
		protected ToolPerspective GetDeletedPerspective()
		{
			return null;
		}

		protected override void Dispose(bool disposing)
		{
		}
	}
}

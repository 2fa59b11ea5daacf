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
			vtkLog = new Log(GetType().ToString());
			BuildContext();
		}
		#endregion

		#region Public Properties

		public ToolStation ToolStation
		{
            get
            {
                return (ToolStation)Model;
            }
		}

		public DisplayContext DisplayContext
		{
			get
			{
				return (DisplayContext)View;
			}
		}
			

		#endregion

		#region Protected Methods

		#endregion

		#region Public Methods

		public void BeginDisplayUpdate()
		{
			foreach (ToolPerspectiveSynchronizer sync in _toolPerspectiveSyncs)
				sync.BeginDisplayUpdate();
		}

		public void EndDisplayUpdate()
		{
			foreach (ToolPerspectiveSynchronizer sync in _toolPerspectiveSyncs)
				sync.EndDisplayUpdate();
		}

		/// <summary>
		/// The synchronizers of the station's perspectives.
		/// </summary>
		public ToolPerspectiveSynchronizer[] ToolPerspectiveSynchronizers
		{
			get
			{
				return (ToolPerspectiveSynchronizer[])_toolPerspectiveSyncs.ToArray(typeof(ToolPerspectiveSynchronizer));
			}
		}

		protected IList ToolPerspectiveSyncs
		{
			get
			{
				return _toolPerspectiveSyncs;
			}
		}

		protected ToolSynchronizer ToolSynchronizer
		{
			get
			{
				return _toolSync;
			}
		}	

		#endregion

		#region Context Routines

		/// <summary>
		/// Builds the display context; overridable, paired with ClearContext. Each perspective of
		/// the station's tool gets its laser into the context and a synchronizer.
		/// </summary>
		protected virtual void BuildContext()
		{
			if (ToolStation.Tool == null)
				return;
			_toolSync = new ToolSynchronizer(ToolStation.Tool, DisplayContext);
			for (int i = 0; i < ToolStation.Count; i++)
			{
				if (ToolStation[i] != null)
					ConnectPerspective(ToolStation[i]);
			}
			if (EventLoaded != null)
				EventLoaded();
		}

        /// <summary>
        /// Takes an object so it fits a callback signature such as a thread-pool work item.
        /// </summary>
        public void DoConnectPerspective(Object o)
        {
            ConnectPerspective((ToolPerspective)o);
        }

		protected virtual void ClearContext()
		{
			foreach (ToolPerspectiveSynchronizer sync in _toolPerspectiveSyncs)
				sync.Dispose();
			_toolPerspectiveSyncs.Clear();
			if (_toolSync != null)
				_toolSync.Dispose();
			_toolSync = null;
		}

		/// <summary>
		/// Connect and Disconnect must be called in pairs for the same perspective so handlers are
		/// not left attached. The perspective's active laser is taken from the context, or leased
		/// by its serial number and added to it.
		/// </summary>
		protected virtual void ConnectPerspective(ToolPerspective toolPerspective)
		{
			Laser laser = toolPerspective.LaserMount == null ? null : toolPerspective.LaserMount.ActiveLaser;
			if (laser == null || laser.SerialNumber == null)
				return;
			ILaser3D laser3D = null;
			foreach (ILaser3D member in DisplayContext)
			{
				if (member.Laser2D.SerialNumber == laser.SerialNumber)
					laser3D = member;
			}
			if (laser3D == null)
			{
				Obratec.CoreLaser.Lasers.ILaser2D laser2D = _laserManager == null ? null : _laserManager.Lease(laser.SerialNumber) as Obratec.CoreLaser.Lasers.ILaser2D;
				if (laser2D == null)
				{
					DebugWriteLine("Laser {0} of {1} cannot be leased", laser.SerialNumber, toolPerspective);
					return;
				}
				laser3D = (ILaser3D)laser2D.CreateLocalObject(typeof(Laser3D), laser2D);
				DisplayContext.Add(laser3D);
			}
			_toolPerspectiveSyncs.Add(new ToolPerspectiveSynchronizer(toolPerspective, laser3D));
		}

		protected virtual void DisconnectPerspective(ToolPerspective toolPerspective)
		{
			for (int i = _toolPerspectiveSyncs.Count - 1; i >= 0; i--)
			{
				ToolPerspectiveSynchronizer sync = (ToolPerspectiveSynchronizer)_toolPerspectiveSyncs[i];
				if (sync.ToolPerspective == toolPerspective)
				{
					sync.Dispose();
					_toolPerspectiveSyncs.RemoveAt(i);
				}
			}
		}
		#endregion

		#region Event handling
		/// <summary>
		/// Called by the Model when the synchronized data is changed: perspectives gone from the
		/// station are disconnected and new ones connected.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="propertyPath"></param>
		/// <param name="e"></param>
		protected override void Model_ListChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			ToolPerspective deleted;
			while ((deleted = GetDeletedPerspective()) != null)
				DisconnectPerspective(deleted);
			for (int i = 0; i < ToolStation.Count; i++)
			{
				ToolPerspective perspective = ToolStation[i];
				bool connected = false;
				foreach (ToolPerspectiveSynchronizer sync in _toolPerspectiveSyncs)
					connected |= sync.ToolPerspective == perspective;
				if (perspective != null && !connected)
					ConnectPerspective(perspective);
			}
		}

		/// <summary>
		/// Reconnects an existing perspective after it has changed.
		/// </summary>
		public void ReconnectPerspective(ToolPerspective perspective)
		{
			DisconnectPerspective(perspective);
			ConnectPerspective(perspective);
		}

		protected override void Model_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs e)
		{
			if (propertyPath == "Tool" || propertyPath.StartsWith("Tool."))
			{
				ClearContext();
				BuildContext();
			}
		}
		#endregion
		#region Logging
		/// <summary>
		/// Formats the message with args in the style of string.Format and logs it.
		/// </summary>
		protected virtual void DebugWriteLine(string message, params object[] args)
		{
			vtkLog.Debug(String.Format(message, args));
		}
		#endregion

		/// <summary>
		/// A connected perspective the station no longer has; null when there is none.
		/// </summary>
		protected ToolPerspective GetDeletedPerspective()
		{
			foreach (ToolPerspectiveSynchronizer sync in _toolPerspectiveSyncs)
			{
				bool present = false;
				for (int i = 0; i < ToolStation.Count; i++)
					present |= ToolStation[i] == sync.ToolPerspective;
				if (!present)
					return sync.ToolPerspective;
			}
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			ClearContext();
			base.Dispose(disposing);
		}
	}
}

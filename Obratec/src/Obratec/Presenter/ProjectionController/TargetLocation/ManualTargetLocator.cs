using System;
using Obratec.Application.LaserEdge.LaserMount;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.DataBinding;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection.Projection3D.Targets;
using System.Threading;

namespace Obratec.Presenter.ProjectionController.TargetLocation
{
	/// <summary>
	/// Drives manual location of one target on one laser: it prompts the operator, waits for the
	/// cursor drop, then signals completion.
	/// </summary>
	public class ManualTargetLocator : BindingSource, IDisposable
	{
		#region Instance Variables

		/// <summary>
		/// Shim to simplify the hookups inside this class
		/// </summary>
		private EventHandler _droppedEventShim;

		/// <summary>
		/// Laser we'll be using this to talk to
		/// </summary>
		private Laser _laser;

		/// <summary>
		/// Target we'll be recording
		/// </summary>
		private LaserTarget _target;

		/// <summary>
		/// Amount of time we'll wait for a response from the prompt.
		/// Time is in milliseconds. If the value is 0, we wont wait
		/// for a response at all, to allow the prompt to be sent when it
		/// already has the target (i.e. on the heels of a "drift" prompt)
		/// </summary>
		private int _promptTimeout = 6000;

		/// <summary>
		/// The cast event arguments for the two prompt events raised
		/// through this class - TargetPrompt and PixelTargetPrompt.
		/// </summary>
		private TargetPromptEventArgs _arguments = null;

		/// <summary>
		/// Flag that determines what will happen when the cursor is dropped
		/// (e.g. Test Laser, Project Targets, record values, etc.)
		/// </summary>
		private ProjectTargetOptions _projectTargetOptions;

		/// <summary>
		/// Used to signal when the target is complete.
		/// </summary>
		private ManualResetEvent _completeEvent = new ManualResetEvent(false);
		#endregion


		#region Constructors

		/// <summary>
		/// Constructor to take a target/laser combination and create this
		/// object.
		/// </summary>
		/// <param name="laser">a laser</param>
		/// <param name="target">a target</param>
		public ManualTargetLocator(Laser laser, LaserTarget target)
		{
			_laser = laser;
			_target = target;
			_droppedEventShim = new EventHandler(Cursor_Dropped);
		}
		#endregion


		#region Public Properties
		/// <summary>
		/// Timeout in milliseconds; zero skips the prompt.
		/// </summary>
		public int PromptTimeout
		{
            get
            {
                return _promptTimeout;
            }
			set
			{
				_promptTimeout = value;
			}
		}

		/// <summary>
		/// What Start projects: the cursor at the target's known position, its name.
		/// </summary>
		public ProjectTargetOptions ProjectTargetOptions
		{
			get
			{
				return _projectTargetOptions;
			}
			set
			{
				_projectTargetOptions = value;
			}
		}

		#endregion

		#region Public Routines
		/// <summary>
		/// This method will pause the calling thread until a target is recorded. 
		/// </summary>
		/// <param name="timeout">timeout period in milliseconds</param>
		/// <returns></returns>
        public bool WaitForComplete(int timeout)
        {
            return _completeEvent.WaitOne(timeout, false);
        }
        #endregion

        #region Events
        /// <summary>
        /// This event is called to inform the application to prompt the user 
        /// to locate the target.
        /// </summary>
        public event TargetPromptHandler TargetPrompt;

		/// <summary>
		/// Complete event.
		/// </summary>
		public event EventHandler Complete;
		#endregion

		#region Perform Location methods
		/// <summary>
		/// StartLocation method is overloaded and will begin cursor tracking,
		/// which will, depending on the mode setting, to either return the
		/// position of the cursor when it's dropped, or project the currently
		/// known target. This method can be called multiple times on a single
		/// instance of this class, since ProjectTargets can be toggled back and forth.
		/// </summary>
		public void Start()
		{
			_completeEvent.Reset();
			ILaserCursor cursor = _laser.ProjectedCursor;
			if ((_projectTargetOptions & ProjectTargetOptions.Position) != 0 && _target.GalvoLocation != null)
				cursor.Location = new Coord2D(_target.GalvoLocation);
			cursor.Dropped -= _droppedEventShim;
			cursor.Dropped += _droppedEventShim;
			_arguments = new TargetPromptEventArgs(_target.ToString(), _target.GalvoLocation, _target.State == Obratec.CoreLaser.Targets.TargetState.Located);
			// The prompt runs on its own thread; Start waits for it up to PromptTimeout.
			if (_promptTimeout != 0)
			{
				Thread prompt = new Thread(new ThreadStart(RunPrompt));
				prompt.IsBackground = true;
				prompt.Start();
				prompt.Join(_promptTimeout);
			}
		}
		#endregion
		#region TargetPrompt code routines
		/// <summary>
		/// Raises TargetPrompt with the given arguments; handlers fill in Response.
		/// </summary>
		protected void PromptForResponse(TargetPromptEventArgs arguments)
		{
			if (TargetPrompt != null)
				TargetPrompt(this, arguments);
		}
		#endregion
		#region Cursor Event Handler
		/// <summary>
		/// This event is the default behaviour of the manual target coordinate
		/// acquisition process. When the Cursor from Cursor3D is dropped, this will
		/// call back to obtain the last known position of the cursor, and then write
		/// that location to the targets currently known coordinates.
		/// </summary>
		/// <param name="sender">Cursor3D</param>
		/// <param name="e">Unused</param>
		private void Cursor_Dropped(object sender, EventArgs e)
		{
			ILaserCursor cursor = (ILaserCursor)sender;
			cursor.Dropped -= _droppedEventShim;
			_target.GalvoLocation = new Coord2D(cursor.Location);
			_target.State = Obratec.CoreLaser.Targets.TargetState.Located;
			RaiseCompleteEvent();
		}
		#endregion

		#region Events
		/// <summary>
		/// Event routine to raise the completion event
		/// </summary>
		protected void RaiseCompleteEvent()
		{
			if (Complete != null)
				Complete(this, EventArgs.Empty);
			_completeEvent.Set();
		}
		#endregion

		#region Thread Routine

		/// <summary>
		/// Body for a worker thread that runs the prompt so the caller is not blocked. A prompt
		/// answered with Cancel ends the location without a position.
		/// </summary>
		private void RunPrompt()
		{
			PromptForResponse(_arguments);
			if (_arguments.Response == System.Windows.Forms.DialogResult.Cancel)
			{
				_laser.ProjectedCursor.Dropped -= _droppedEventShim;
				RaiseCompleteEvent();
			}
		}
		#endregion


		#region IDisposable Members

		/// <summary>
		/// Public IDisposable entry; the virtual Dispose(bool) overload is the override point.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Dispose Routines

		/// <summary>
		/// Protected version of the IDisposable routine.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_laser.ProjectedCursor != null)
					_laser.ProjectedCursor.Dropped -= _droppedEventShim;
				_completeEvent.Close();
			}
		}
		#endregion

	}

	#region TargetPromptEventArgs Class
	/// <summary>
	/// This class is called to supply the information required to prompt
	/// the user for the location of the coordinates for a particular target,
	/// in pixel units (if it's not a Pixel prompt) or in coordinate units.
	/// </summary>
	[Serializable]
	public class TargetPromptEventArgs : EventArgs
	{
		// data structures
		private bool _located;
		/// <summary>
		/// The same Coord2D holds either pixel or coordinate units, so the reader must know which
		/// kind of prompt it belongs to.
		/// </summary>
		private Coord2D _position;		// could be Pixel or Coordinate
		private string _targetName;
		/// <summary>
		/// Set by the prompt handler to report the operator's choice back to the locator.
		/// </summary>
		private System.Windows.Forms.DialogResult _response;


		/// <summary>
		/// Constructor and initializer, takes a target name that
		/// the user will be prompted to locate the coordinates for
		/// </summary>
		/// <param name="targetName">name of the target, for user prompt</param>
		public TargetPromptEventArgs(string targetName)
		{
			_targetName = targetName;
		}

		/// <summary>
		/// Constructor and initializer
		/// </summary>
		/// <param name="targetName">name of the target, for user prompt</param>
		/// <param name="position">position to use during prompt</param>
		public TargetPromptEventArgs(string targetName, ICoord2D position)
		{
			_targetName = targetName;
			_position = position == null ? null : new Coord2D(position);
		}

		/// <summary>
		/// Constructor and initializer
		/// </summary>
		/// <param name="targetName">name of the target, for user prompt</param>
		/// <param name="position">position to use during prompt</param>
		/// <param name="located">flag indicating if target was found</param>
		public TargetPromptEventArgs(string targetName, ICoord2D position, bool located)
		{
			_targetName = targetName;
			_position = position == null ? null : new Coord2D(position);
			_located = located;
		}
		#region Public Properties

		/// <summary>
		/// Accessors to the response to the TargetPrompt event
		/// </summary>
		public System.Windows.Forms.DialogResult Response
		{
            get
            {
                return _response;
            }
			set
			{
				_response = value;
			}
		}

		/// <summary>
		/// Accessors to target name
		/// </summary>
		public string TargetName
		{
			get
			{
				return _targetName;
			}
		}

		/// <summary>
		/// Accessors to position of target
		/// </summary>
		public ICoord2D Position
		{
			get
			{
				return _position;
			}
		}

		/// <summary>
		/// Accessors to target's located state
		/// </summary>
		public bool Located
		{
			get
			{
				return _located;
			}
		}
		#endregion
	}
	#endregion
}

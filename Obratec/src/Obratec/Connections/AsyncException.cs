using System;

namespace Obratec.Connections
{
	/// <summary>
	/// Handles an exception that a connection met on its own thread.
	/// </summary>
	public delegate void AsyncExceptionHandler(object sender, AsyncExceptionEventArgs args);

	/// <summary>
	/// The exception a connection met on its own thread.
	/// </summary>
	public class AsyncExceptionEventArgs : EventArgs
	{
		private Exception _exception;

		public AsyncExceptionEventArgs(Exception exception)
		{
			_exception = exception;
		}

		public Exception Exception
		{
			get { return _exception; }
		}
	}
}

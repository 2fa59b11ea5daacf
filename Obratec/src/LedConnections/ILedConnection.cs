using System;
using System.Collections;

namespace LedConnections
{
	/// <summary>
	/// Announces a change of a LED connection (opened, closed, lost, recovered).
	/// </summary>
	public delegate void LedConnEventHandler(ILedConnection sender, LedConnEventArgs arguments);

	/// <summary>
	/// A link to a LED display, serial or network: Send writes a message, Read writes a command
	/// and returns the answer.
	/// </summary>
	public interface ILedConnection
	{
		event LedConnEventHandler ConnectionChanged;
		bool Open();
		void Send(ArrayList message);
		ArrayList Read(ArrayList command);
		void Close();
		string Error{get;}
		SerialSettings SerialPortSettings{get;}
		NetworkSettings NetworkConnectionSettings{get;}
	}
}

using System;

namespace LedConnections
{
	/// <summary>
	/// This derived class specializes exceptions  within the CommConection classes.
	/// </summary>
	public class CommPortException : System.ApplicationException
	{
	}
}

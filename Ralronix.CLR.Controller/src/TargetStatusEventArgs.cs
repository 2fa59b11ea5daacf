/*
 * Event data carrying a status text, which is empty rather than null by default.
 */
using System;

namespace Ralronix.CLR.Controller
{
	public class TargetStatusEventArgs: EventArgs
	{
		public string		Status;

		public TargetStatusEventArgs()
		{
			Status = "";
		}

		public TargetStatusEventArgs(string status)
		{
			Status = status;
		}

	}
}

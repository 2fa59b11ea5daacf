using System;
using System.IO.Ports;
using Obratec.DataBinding;

namespace LedConnections
{
	/// <summary>
	/// Serial port settings of a LED display.
	/// </summary>
	public class SerialSettings : BindingSource
	{
		public string port = "COM1";
		public int baudRate = 9600;
		public Parity parity = Parity.None;
		public int dataBits = 8;
		public StopBits stopBits = StopBits.One;

		public SerialSettings()
		{
		}
	}
}

using System;
using System.IO.Ports;

namespace LedConnections
{
	/// <summary>
	/// A serial port link: opens the port named by CommSettings, hands each received byte to
	/// OnRxChar and transmits bytes.
	/// </summary>
	public abstract class CommConnection : IDisposable
	{
		private SerialPort _port;

		public virtual string Name
		{
			get { return _port == null ? "" : _port.PortName; }
		}

		public bool IsOpen
		{
			get { return _port != null && _port.IsOpen; }
		}

		/// <summary>
		/// The settings the port is opened with.
		/// </summary>
		public virtual SerialSettings CommSettings()
		{
			return new SerialSettings();
		}

		/// <summary>
		/// Called once for each received byte.
		/// </summary>
		protected virtual void OnRxChar(byte ch)
		{
		}

		protected bool OpenPort()
		{
			SerialSettings settings = CommSettings();
			Close();
			_port = new SerialPort(settings.port, settings.baudRate, settings.parity, settings.dataBits, settings.stopBits);
			_port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
			_port.Open();
			return _port.IsOpen;
		}

		protected void Transmit(byte[] data)
		{
			_port.Write(data, 0, data.Length);
		}

		private void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			SerialPort port = (SerialPort) sender;
			while (port.IsOpen && port.BytesToRead > 0)
				OnRxChar((byte) port.ReadByte());
		}

		public void Close()
		{
			if (_port != null)
			{
				_port.Close();
				_port = null;
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}

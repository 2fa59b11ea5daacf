using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Obratec.Connections.Multicast
{
	/// <summary>
	/// Handles one datagram received on a multicast connection.
	/// </summary>
	public delegate void MulticastReceivedHandler(MulticastConnection sender, byte[] data, IPEndPoint from);

	/// <summary>
	/// Receives the datagrams sent to a group address and port. A group that is not a multicast
	/// address (such as 127.0.0.1) is used as a plain unicast address.
	/// </summary>
	public class MulticastConnection : IDisposable
	{
		private UdpClient _client;
		private IPEndPoint _group;
		private IPAddress _localAddress;
		private Thread _receiver;
		private bool _disposed;

		/// <summary>
		/// Raised on the receiving thread for each datagram.
		/// </summary>
		public event MulticastReceivedHandler Received;

		/// <summary>
		/// Raised when receiving fails.
		/// </summary>
		public event AsyncExceptionHandler CausedException;

		public MulticastConnection(string groupAddress, int port) : this(null, groupAddress, port)
		{
		}

		public MulticastConnection(string localAddress, string groupAddress, int port)
		{
			_localAddress = localAddress == null ? IPAddress.Any : IPAddress.Parse(localAddress);
			_group = new IPEndPoint(IPAddress.Parse(groupAddress), port);
			_client = new UdpClient();
			_client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			_client.Client.Bind(new IPEndPoint(IsMulticast(_group.Address) ? IPAddress.Any : _group.Address, port));
			if (IsMulticast(_group.Address))
				_client.JoinMulticastGroup(_group.Address, _localAddress);
			_receiver = new Thread(new ThreadStart(Receive));
			_receiver.IsBackground = true;
			_receiver.Name = "MulticastConnection " + _group;
			_receiver.Start();
		}

		private static bool IsMulticast(IPAddress address)
		{
			byte first = address.GetAddressBytes()[0];
			return first >= 224 && first <= 239;
		}

		private void Receive()
		{
			while (!_disposed)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] data;
				try
				{
					data = _client.Receive(ref from);
				}
				catch (Exception exception)
				{
					// The socket is closed or broken: receiving ends.
					if (!_disposed)
						RaiseCausedException(exception);
					return;
				}
				try
				{
					MulticastReceivedHandler handler = Received;
					if (handler != null)
						handler(this, data, from);
				}
				catch (Exception exception)
				{
					RaiseCausedException(exception);
				}
			}
		}

		private void RaiseCausedException(Exception exception)
		{
			AsyncExceptionHandler handler = CausedException;
			if (handler != null)
				handler(this, new AsyncExceptionEventArgs(exception));
		}

		public void Dispose()
		{
			if (_disposed)
				return;
			_disposed = true;
			_client.Close();
		}
	}
}

// Stand-in for an LED sign's network adapter: a TCP listener on 127.0.0.1 that hands the bytes of
// each client to the sign and sends its answers back. The same for a serial line given as a
// terminal device (one end of a pseudo-terminal pair).
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LedSignStandIn
{
	public class LedSignServer : IDisposable
	{
		private LedSign _sign;
		private TcpListener _listener;
		private Stream _tty;
		private bool _stopped;
		private ArrayList _links = ArrayList.Synchronized(new ArrayList());

		public LedSignServer(LedSign sign)
		{
			_sign = sign;
		}

		public LedSign Sign
		{
			get { return _sign; }
		}

		/// <summary>
		/// Listens on 127.0.0.1 at the port (0: a free one); returns the port.
		/// </summary>
		public int Listen(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			Start(delegate { Accept(); });
			return ((IPEndPoint)_listener.LocalEndpoint).Port;
		}

		/// <summary>
		/// Serves the serial line at that terminal device path.
		/// </summary>
		public void Serve(string ttyPath)
		{
			_tty = new FileStream(ttyPath, FileMode.Open, FileAccess.ReadWrite);
			Start(delegate { Serve(_tty); });
		}

		private static void Start(ThreadStart work)
		{
			Thread thread = new Thread(work);
			thread.IsBackground = true;
			thread.Start();
		}

		private void Accept()
		{
			while (!_stopped)
			{
				TcpClient client;
				try
				{
					client = _listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Start(delegate { using (client) Serve(client.GetStream()); });
			}
		}

		private void Serve(Stream link)
		{
			byte[] buffer = new byte[1024];
			_links.Add(link);
			try
			{
				int count;
				while (!_stopped && (count = link.Read(buffer, 0, buffer.Length)) > 0)
				{
					byte[] answer = _sign.Receive(buffer, count);
					if (answer.Length > 0)
						link.Write(answer, 0, answer.Length);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void Dispose()
		{
			_stopped = true;
			if (_listener != null)
				_listener.Stop();
			foreach (Stream link in _links.ToArray())
				link.Close();
		}
	}
}

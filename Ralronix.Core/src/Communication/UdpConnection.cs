/*
 * Binds a UDP socket and runs one background thread that receives datagrams. That thread raises
 * DataReceivedEvent and reports failures through ExceptionEvent. Dispose sets the disposed flag,
 * closes the socket and waits up to one second for the thread. The short receive timeout and the
 * close both let the loop end.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ralronix.Core.Communication
{
    /// <summary>
    /// A UDP socket bound to a local end point. A background thread receives the datagrams and
    /// raises DataReceivedEvent with the sender's end point and the bytes.
    /// </summary>
    public class UdpConnection : IDisposable
    {
        private UdpClient client;
        private Thread receiveThread;
        private volatile bool disposed;

        public event DataReceivedDelegate DataReceivedEvent;
        public event ExceptionDelegate ExceptionEvent;

        /// <summary>
        /// Binds the end point (shared with other sockets: ReuseAddress) and starts receiving.
        /// </summary>
        public UdpConnection(IPEndPoint localEndPoint)
        {
            client = new UdpClient(localEndPoint.AddressFamily);
            // Set before Bind, which it must precede to take effect, so several sockets, such as
            // MulticastConnection instances, can bind the same port.
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(localEndPoint);
            // The timeout lets the receive loop see Dispose.
            client.Client.ReceiveTimeout = 250;

            receiveThread = new Thread(new ThreadStart(ReceiveLoop));
            receiveThread.IsBackground = true;
            receiveThread.Name = "UdpConnection " + localEndPoint;
            receiveThread.Start();
        }

        public IPEndPoint LocalEndPoint
        {
            get { return (IPEndPoint)client.Client.LocalEndPoint; }
        }

        protected UdpClient Client
        {
            get { return client; }
        }

        public void Send(byte[] data, IPEndPoint remote)
        {
            client.Send(data, data.Length, remote);
        }

        private void ReceiveLoop()
        {
            while (!disposed)
            {
                try
                {
                    IPEndPoint remote = null;
                    byte[] data = client.Receive(ref remote);

                    // Copied to a local so that an unsubscribe between the check and the call
                    // cannot make it null. Handlers run on the receive thread, so a slow handler
                    // delays the next Receive.
                    DataReceivedDelegate handler = DataReceivedEvent;
                    if (handler != null)
                        handler(this, new DataEventArgs(remote, data));
                }
                catch (SocketException ex)
                {
                    // A timeout only means no datagram arrived within 250 ms, and the loop goes
                    // round to re-check disposed. Any other socket error is reported, and
                    // receiving continues.
                    if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
                        continue;
                    OnException(ex);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    OnException(ex);
                }
            }
        }

        private void OnException(Exception ex)
        {
            ExceptionDelegate handler = ExceptionEvent;
            if (!disposed && handler != null)
                handler(this, ex);
        }

        public virtual void Dispose()
        {
            if (disposed)
                return;
            // Set before Close so that the loop and OnException treat the exceptions caused by
            // closing as shutdown; a second Dispose returns above.
            disposed = true;
            client.Close();
            receiveThread.Join(1000);
        }
    }
}

/*
 * Client side of a TCP link whose messages are StreamMessage objects. Connect opens a socket,
 * starts a dispatch thread and begins an asynchronous receive loop. ReceiveCallback assembles
 * incoming bytes into messages, queues each complete one and signals an AutoResetEvent. The
 * dispatch thread drains that queue and raises MessageReceivedEvent, so handlers run off the
 * socket's I/O thread. Send and SendCallback write one message asynchronously, and failures in
 * either direction close the socket and raise ConnectionLostEvent. The static FindServers methods
 * run multicast discovery on a background thread and decode the end point replies that
 * AutoDiscoverTcpServer sends.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using Ralronix.Core.Util;

namespace Ralronix.Core.Communication
{    
    public delegate void ClientMessageTransmittedDelegate(TcpConnection connection, StreamMessage message);
    public delegate void ConnectionLostDelegate(TcpConnection connection, Exception ex);
    /// <summary>
    /// serverAddress is the server's TCP end point. hostName comes from reverse DNS, or is "N/A"
    /// when the lookup fails.
    /// </summary>
    public delegate void ServerInformationDelegate(string hostName, IPEndPoint serverAddress);

    public class TcpConnection : IDisposable
    {
        #region Private full properties
        private Boolean disposed;                        
        /// <summary>
        /// Set in Connect and cleared by Disconnect and CloseLostConnection. The callbacks and the
        /// dispatch loop stop working once it is false.
        /// </summary>
        private bool connected;        
        /// <summary>
        /// Replaced on every Connect. ForSocket compares callbacks against it, and it doubles as
        /// the lock for socket operations.
        /// </summary>
        private Socket socket;        
        /// <summary>
        /// Filled by ReceiveCallback on I/O threads and drained by the dispatch thread, and both
        /// sides lock it.
        /// </summary>
        private Queue<StreamMessage> receivedMessages;
        /// <summary>
        /// One Set can stand for several queued messages, so each wake-up drains the whole queue.
        /// </summary>
        private AutoResetEvent messageReceivedEvent;
        /// <summary>
        /// The dispatch thread of the current connection; a thread left over from an earlier
        /// connection sees that it differs and ends.
        /// </summary>
        private volatile Thread dispatchThread;
        #endregion

        #region Events
        public event ClientMessageTransmittedDelegate MessageReceivedEvent;

        public event ClientMessageTransmittedDelegate MessageSentEvent;

        public event ConnectionLostDelegate ConnectionLostEvent;
        #endregion

        Log log = new Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
        #region Constructors
        /// <summary>
        /// The socket stays null until Connect, and Disconnect returns early until then because
        /// connected is false.
        /// </summary>
        public TcpConnection()
        {
            this.disposed = false;
            this.connected = false;

            this.socket = null;
            
            this.receivedMessages = new Queue<StreamMessage>();
            this.messageReceivedEvent = new AutoResetEvent(false);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Wraps a callback so that it runs only while the given socket is still the current one.
        /// </summary>
        private AsyncCallback ForSocket(Socket owner, AsyncCallback callback)
        {
            // The check runs when the operation completes. An operation begun on a socket that
            // Connect has since replaced therefore ends without calling EndReceive or EndSend and
            // without touching the shared message queue.
            return delegate(IAsyncResult ar)
            {
                if (owner == socket)
                {
                    callback(ar);
                }
            };
        }

        /// <summary>
        /// Closes without Shutdown. Clearing connected makes later callbacks return early and ends
        /// the dispatch loop within one 250 ms wait.
        /// </summary>
        private void CloseLostConnection()
        {
            lock (socket)
            {
                connected = false;
                socket.Close();
            }
        }

        /// <summary>
        /// NoDelay sends small messages at once instead of batching them. A timeout of 0 means
        /// blocking calls never time out.
        /// </summary>
        private static void SetupSocket(Socket socket)
        {
            socket.NoDelay = true;
            socket.ReceiveBufferSize = 8192;
            socket.ReceiveTimeout = 0;
            socket.SendBufferSize = 8192;
            socket.SendTimeout = 0;            
        }
        #endregion

        #region Public properties

        public bool Connected
        {
            get
            {
                return connected;
            }
        }

        public bool Disposed
        {
            get { return disposed; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Does nothing once disposed. A failed socket.Connect throws to the caller and leaves
        /// connected false.
        /// </summary>
        public virtual void Connect(IPEndPoint serverEndPoint)
        {
            if (disposed)
            {
                return;
            }

            // Closes the previous socket first. Its pending receive then completes after the field
            // points to the new socket, so ForSocket drops that callback.
            Disconnect();

            socket = new Socket(serverEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            SetupSocket(socket);

            socket.Connect(serverEndPoint);
            
            // Holding the lock keeps other locked socket calls out until the flag, the dispatch
            // thread and the first receive are all in place.
            lock (socket)
            {
                connected = true;

                Thread processReceivedMessageThread = new Thread(new ThreadStart(ProcessReceivedMessageThread));
                // Assigned before Start so the new thread passes its own loop check, while any
                // older dispatch thread sees the mismatch and exits.
                dispatchThread = processReceivedMessageThread;
                processReceivedMessageThread.Start();

                ReceiveDataState state = new ReceiveDataState();
                // The state object carries the buffer and any partly built message from one
                // callback to the next.
                socket.BeginReceive(state.Buffer, 0, ReceiveDataState.BufferSize, SocketFlags.None, ForSocket(socket, new AsyncCallback(ReceiveCallback)), state);
            }
        }

        /// <summary>
        /// Does not raise ConnectionLostEvent. The dispatch thread notices the cleared flag within
        /// 250 ms.
        /// </summary>
        public virtual void Disconnect()
        {
            if (disposed || !connected)
            {
                return;
            }

            lock (socket)
            {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();

                connected = false;
            }
        }

        /// <summary>
        /// Returns silently while not connected. Only the first message.Total bytes of the buffer
        /// are sent.
        /// </summary>
        public virtual void Send(StreamMessage message)
        {
            if (!this.Connected || disposed)
            {
                return;
            }

            try
            {
                lock (socket)
                {
                    // The message travels as the async state so SendCallback can compare the bytes
                    // written with its length.
                    socket.BeginSend(message.BufferAsArray(), 0, (int)message.Total, SocketFlags.None, ForSocket(socket, new AsyncCallback(this.SendCallback)), message);
                }
            }
            catch (Exception ex)
            {
                this.OnConnectionLost(ex);
            }
        }

        protected virtual void SendCallback(IAsyncResult ar)
        {
            if (!this.Connected || disposed)
            {
                return;
            }

            try
            {
                StreamMessage message = (StreamMessage)ar.AsyncState;

                int bytesSent = 0;
                lock (socket)
                {
                    bytesSent = socket.EndSend(ar);
                }                

                // MessageSentEvent is raised only when the whole message went out in this one
                // operation, and nothing is raised otherwise.
                if (bytesSent == message.Total)
                {
                    if (MessageSentEvent != null)
                    {
                        MessageSentEvent(this, message);
                    }
                }
            }
            catch (Exception ex)
            {
                this.OnConnectionLost(ex);
            }
        }

        /// <summary>
        /// Runs on whichever thread hit the failure, so ConnectionLostEvent handlers run on that
        /// thread too.
        /// </summary>
        private void OnConnectionLost(Exception ex)
        {
            log.Error("Connection lost Exception: " + ex);

            CloseLostConnection();

            if (ConnectionLostEvent != null)
            {
                ConnectionLostEvent(this, ex);
            }
        }

        protected virtual void ReceiveCallback(IAsyncResult ar)
        {
            if (!this.Connected || disposed)
            {
                return;
            }

            ReceiveDataState state = (ReceiveDataState)ar.AsyncState;

            try
            {
                int totalBytesReceived = 0;
                lock (socket)
                {
                    // EndReceive returns 0 when the remote side has closed the connection.
                    totalBytesReceived = socket.EndReceive(ar);
                }                

                if (totalBytesReceived > 0)
                {
                    int totalBytesParsed = 0;
                    do
                    {
                        // The loop relies on Append reading from index 0 of Buffer and returning
                        // how many bytes it used. For example, if 100 bytes arrive and the current
                        // message needs 60, Append returns 60 and the message is queued. The
                        // remaining 40 bytes are shifted to the front, and the next pass appends
                        // them to a new message.
                        int bytesParsed = state.Message.Append(state.Buffer, totalBytesReceived - totalBytesParsed);
                        totalBytesParsed += bytesParsed;

                        if (state.Message.Completed)
                        {
                            lock (receivedMessages)
                            {
                                // The completed object itself is queued. The state then gets a new
                                // message, either at the next line or through a new state after
                                // the loop, so the queued object is not appended to again.
                                receivedMessages.Enqueue(state.Message);   
                            }
                            messageReceivedEvent.Set();
                        }

                        if (totalBytesReceived - totalBytesParsed > 0)
                        {
                            state.Message = new StreamMessage();
                            Array.Copy(state.Buffer, bytesParsed, state.Buffer, 0, totalBytesReceived - totalBytesParsed);
                        }
                    } while (totalBytesParsed < totalBytesReceived);

                    // A message still incomplete at the end of the data keeps its state, so the
                    // next receive continues filling it.
                    if (state.Message.Completed)
                    {
                        state = new ReceiveDataState();
                    }

                    lock (socket)
                    {
                        socket.BeginReceive(state.Buffer, 0, ReceiveDataState.BufferSize, SocketFlags.None, ForSocket(socket, new AsyncCallback(ReceiveCallback)), state);
                    }                    
                }
                else
                {
                    // A zero-byte read closes the socket without logging and without raising
                    // ConnectionLostEvent.
                    CloseLostConnection();
                }
            }
            catch (Exception ex)
            {
                this.OnConnectionLost(ex);
            }
        }

        /// <summary>
        /// The 250 ms wait lets the loop recheck connected, disposed and replacement even when no
        /// data arrives. If no handler is subscribed at a wake-up, queued messages stay in the
        /// queue for a later one.
        /// </summary>
        private void ProcessReceivedMessageThread()
        {
            while (this.Connected && !disposed && Thread.CurrentThread == dispatchThread)
            {
                if (messageReceivedEvent.WaitOne(250, false))
                {
                    if (MessageReceivedEvent != null)
                    {
                        // A replaced thread stops draining at once and leaves the rest of the
                        // queue to its successor.
                        while (receivedMessages.Count > 0 && Thread.CurrentThread == dispatchThread)
                        {
                            try
                            {
                                StreamMessage message = null;
                                lock (receivedMessages)
                                {
                                    message = receivedMessages.Dequeue();
                                }
                                // The handler runs on this thread, so a slow handler delays later
                                // deliveries but not receiving. Its exceptions are logged and
                                // dispatch continues.
                                MessageReceivedEvent(this, message);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Exception on firing received message event!", ex);
                            }
                        }
                    }
                }
            }

            // A replaced thread hands any pending wake-up on to the thread that replaced it.
            if (Thread.CurrentThread != dispatchThread)
            {
                messageReceivedEvent.Set();
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clears connected through Disconnect first so the dispatch thread and callbacks wind
        /// down. The socket is then closed with a timeout even if Disconnect already closed it.
        /// </summary>
        public void Dispose()
        {
            this.Disconnect();

            if (socket != null)
            {
                lock (socket)
                {
                    socket.Close(1000);
                }
            }

            messageReceivedEvent.Close();
            // Set last. From here on Connect and Send return at once and the callbacks ignore
            // completions.
            disposed = true;
        }

        #endregion

        #region Public static methods

        public static void FindServers(IPEndPoint multicastEndPoint, ServerInformationDelegate serverInformationDelegate, int waitTimeOut, int maxServers)
        {
            IPEndPoint[] multicastEndPoints = new IPEndPoint[] { multicastEndPoint };

            // A null key makes FindServersThread send a single-byte default key.
            TcpConnection.FindServers(multicastEndPoints, serverInformationDelegate, null, waitTimeOut, maxServers);
        }

        public static void FindServers(IPEndPoint multicastEndPoint, ServerInformationDelegate serverInformationDelegate, byte[] serverKey, int waitTimeOut, int maxServers)
        {
            IPEndPoint[] multicastEndPoints = new IPEndPoint[] { multicastEndPoint };

            TcpConnection.FindServers(multicastEndPoints, serverInformationDelegate, serverKey, waitTimeOut, maxServers);            
        }

        public static void FindServers(IPEndPoint[] multicastEndPoints, ServerInformationDelegate serverInformationDelegate, int waitTimeOut, int maxServers)
        {
            FindServers(multicastEndPoints, serverInformationDelegate, null, waitTimeOut, maxServers);
        }

        public static void FindServers(ServerInformationDelegate serverInformationDelegate)
        {
            IPEndPoint[] multicastEndpoints = new IPEndPoint[50];

            int port = 8000;
            for (int i = 0; i < 50; i++)
            {
                multicastEndpoints[i] = new IPEndPoint(IPAddress.Parse("224.0.0.200"), port + i);
            }

            FindServers(multicastEndpoints, serverInformationDelegate, 3000, 50);
        }

        #region FindServers Thread method
        /// <summary>
        /// Bundles the arguments because ParameterizedThreadStart passes only one object.
        /// </summary>
        class FindServersThreadParams
        {
            public IPEndPoint[] MulticastEndPoints;
            public ServerInformationDelegate ServerInformationDelegate;
            public byte[] ServerKey;
            public int WaitTimeOut;
            public int MaxServers;

            public FindServersThreadParams(IPEndPoint[] multicastEndPoints, ServerInformationDelegate serverInformationDelegate, byte[] serverKey, int waitTimeOut, int maxServers)
            {
                MulticastEndPoints = multicastEndPoints;                
                ServerInformationDelegate = serverInformationDelegate;                
                ServerKey = serverKey;
                WaitTimeOut = waitTimeOut;
                MaxServers = maxServers;
            }
        }

        /// <summary>
        /// Returns immediately. Results arrive through the delegate on the background thread, one
        /// call per accepted reply, and no call marks the end of the search.
        /// </summary>
        public static void FindServers(IPEndPoint[] multicastEndPoints, ServerInformationDelegate serverInformationDelegate, byte[] serverKey, int waitTimeOut, int maxServers)
        {
            Thread findServerThread = new Thread(new ParameterizedThreadStart(TcpConnection.FindServersThread));
            FindServersThreadParams param = new FindServersThreadParams(multicastEndPoints, serverInformationDelegate, serverKey, waitTimeOut, maxServers);
            findServerThread.Start(param);
        }

        private static void FindServersThread(Object param)
        {
            int serversFound = 0;
            // Port 0 lets the system pick a free port. Replies come back to it because
            // AutoDiscoverTcpServer answers the requester's end point.
            UdpClient client = new UdpClient(0);
            FindServersThreadParams p = (FindServersThreadParams)param;
            try
            {
                try
                {
                    // The key is sent as is, and AutoDiscoverTcpServer passes it to its validation
                    // delegate.
                    byte[] clientKey = p.ServerKey != null ? p.ServerKey : new byte[] { 1 };

                    foreach (IPEndPoint multicastEndPoint in p.MulticastEndPoints)
                    {
                        client.Send(clientKey, clientKey.Length, multicastEndPoint);
                    }

                    // Counts only time spent sleeping with nothing to read. With a WaitTimeOut of
                    // 3000 that is 120 empty polls of 25 ms, so replies and DNS lookups stretch
                    // the real duration beyond it.
                    int timeTooWaitLimit = 0;

                    while (serversFound < p.MaxServers && timeTooWaitLimit < p.WaitTimeOut)
                    {

                        if (client.Available > 0)
                        {
                            IPEndPoint whom = null;
                            byte[] data = client.Receive(ref whom);

                            // Rejects replies shorter than the sender's own serialized address,
                            // such as the size of an IPv4 SocketAddress for an IPv4 sender.
                            if (data == null || whom == null || data.Length < whom.Serialize().Size)
                            {
                                continue;
                            }

                            // The first two bytes carry the family of the server's listener, and a
                            // reply whose family differs from the datagram sender's family is
                            // skipped.
                            AddressFamily family = (AddressFamily)BitConverter.ToInt16(data, 0);
                            if (family != whom.AddressFamily)
                            {
                                continue;
                            }

                            // Counted before the DNS lookup, so a server counts toward MaxServers
                            // even when its name cannot be resolved.
                            serversFound++;

                            SocketAddress sockAddr = new SocketAddress(family, data.Length);
                            for (int i = 0; i < data.Length; i++)
                            {
                                sockAddr[i] = data[i];
                            }

                            // Only the port of this end point is used. The address reported to the
                            // caller is the datagram's source address.
                            IPEndPoint ep = (IPEndPoint)whom.Create(sockAddr);

                            string hostName = "";
                            try
                            {
                                // The reverse lookup can block, which adds to the search time
                                // without counting toward WaitTimeOut.
                                IPHostEntry hostInfo = Dns.GetHostEntry(whom.Address);
                                hostName = hostInfo.HostName;
                            }
                            catch
                            {
                                hostName = "N/A";
                            }
                            // An exception from the delegate reaches the outer catch and ends the
                            // search.
                            p.ServerInformationDelegate(hostName, new IPEndPoint(whom.Address, ep.Port));
                        }
                        else
                        {
                            Thread.Sleep(25);
                            timeTooWaitLimit += 25;
                        }
                    }
                }
                catch
                {
                    // Any failure ends the search, and the finally block closes the client as
                    // well.
                    client.Close();
                }
            }
            finally
            {
                client.Close();
            }
        }
        #endregion

        #endregion
    }
}

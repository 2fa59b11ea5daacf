using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Ralronix.Core.Util;

namespace Ralronix.Core.Communication
{
    public delegate void ClientConnectionDelegate(TcpServer sender, uint clientId);
    public delegate void MessageTransmittedDelegate(TcpServer sender, uint clientId, StreamMessage message);

    public class TcpServer :  IDisposable
    {
        #region Private full properties

        private bool disposed;        
        private Socket listener;
        private bool listening;
        private IAsyncResult acceptResult;
        private uint nextClientId;
        protected Dictionary<uint, Socket> connectedClients;
        #endregion

        public event ClientConnectionDelegate ClientConnectedEvent;
        public event ClientConnectionDelegate ClientDisconnectedEvent;
        public event MessageTransmittedDelegate MessageReceivedEvent;
        public event MessageTransmittedDelegate MessageSentEvent;

        #region Constructors
        public TcpServer()
            : this(null, 0)
        {
        }

        public TcpServer(int port)
            : this(null, port)
        {
        }

        public TcpServer(IPEndPoint localAddress)
            : this(localAddress.Address, localAddress.Port)
        {
        }

        Log tcpLog = new Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());

        public TcpServer(IPAddress localAddress, int port)
        {
            disposed = false;
            IPAddress address = localAddress;

            connectedClients = new Dictionary<uint, Socket>();
            listening = false;

            nextClientId = 1;

            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            if (address == null)
            {
                IPHostEntry host;
#if !PocketPC
                host = Dns.GetHostEntry("");
#else
                host = Dns.GetHostEntry(Dns.GetHostName());
#endif
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        address = ip;
                        break;
                    }
                }

                if (address == null)
                {
                    throw new Exception("Could not find a local interface");
                }
            }

            listener.Bind(new IPEndPoint(address, port));
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets a value indicating whether the server is listening. Read Only.
        /// </summary>
        /// <value>true if the Server is listening; otherwise, false.</value>
        public bool Listening
        {
            get { return (listening); }
        }

        /// <summary>
        /// Gets the local address. Read Only.
        /// </summary>
        /// <value>The local address.</value>
        public IPAddress LocalAddress
        {
            get
            {
                return ((IPEndPoint)listener.LocalEndPoint).Address;
            }
        }

        /// <summary>
        /// Gets the local end point. Read Only.
        /// </summary>
        /// <value>The local end point.</value>
        public IPEndPoint LocalEndPoint
        {
            get
            {
                return (IPEndPoint)listener.LocalEndPoint;
            }
        }

        /// <summary>
        /// Gets the local port. Read only.
        /// </summary>
        /// <value>The local port.</value>
        public int LocalPort
        {
            get
            {
                return ((IPEndPoint)listener.LocalEndPoint).Port;
            }
        }

        /// <summary>
        /// Gets the number of connected clients.
        /// </summary>
        /// <value>The number of connected clients.</value>
        public int ConnectedClients
        {
            get { return connectedClients.Count; }
        }
        #endregion

        #region Public methods    

        /// <summary>
        /// Checks if we have a socket with the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool IsClientLive(UInt32 key)
        {
            return connectedClients.ContainsKey(key);
        }

        /// <summary>
        /// Gets all of the connected client ids.
        /// </summary>
        public UInt32[] GetConnectedClientsIds()
        {
            UInt32[] result = new UInt32[connectedClients.Count];
            lock (connectedClients)
            {
                connectedClients.Keys.CopyTo(result, 0);
            }

            return result;
        }

        /// <summary>
        /// Start listening for connections on the bound address.
        /// </summary>
        public virtual void Start()
        {
            if (listening || disposed)
            {
                return;
            }

            listening = true;

            try
            {
                listener.Listen(5000);
                acceptResult = listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);
            }
            catch (Exception ex)
            {
                tcpLog.Error("Start exception: " + ex);

                listening = false;

                throw ex;
            }
        }

        /// <summary>
        /// Stops listening and closes all client connections.
        /// </summary>
        public virtual void Stop()
        {
            if (!listening || disposed)
            {
                return;
            }
            
            IPEndPoint localEndPoint = (IPEndPoint)listener.LocalEndPoint;
            listener.Close(); 
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(localEndPoint);

            listening = false;

            lock (connectedClients)
            {
                foreach (UInt32 clientId in connectedClients.Keys)
                {
                    try
                    {
                        Socket socket = connectedClients[clientId];
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();

                        if (ClientDisconnectedEvent != null)
                        {
                            ClientDisconnectedEvent(this, clientId);
                        }
                    }
                    catch (Exception ex)
                    {
                        tcpLog.Error("Exception closing client connection: " + ex);
                    }                    
                }
                connectedClients.Clear();

                nextClientId = 1;
            }
        }

        /// <summary>
        /// Sends a message to the given client asynchronously.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="message">The message.</param>
        public virtual void Send(UInt32 clientId, StreamMessage message)
        {
            if (disposed)
            {
                return;
            }

            try
            {
                Socket socket;
                lock (connectedClients)
                {
                    if (!connectedClients.TryGetValue(clientId, out socket))
                    {
                        return;
                    }
                }
                SendDataState state = new SendDataState(clientId, message);

                lock (socket)
                {
                    socket.BeginSend(message.BufferAsArray(), 0, (int)message.Total, SocketFlags.None, new AsyncCallback(SendCallback), state);
                }
            }
            catch (Exception ex)
            {
                tcpLog.Error("Send Exception: " + ex);
            }
        }

        /// <summary>
        /// Sends raw data to the given client synchronously.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="data">The data.</param>
        public virtual void Send(UInt32 clientId, byte[] data)
        {
            if (disposed)
            {
                return;
            }

            try
            {
                Socket socket;
                lock (connectedClients)
                {
                    if (!connectedClients.TryGetValue(clientId, out socket))
                    {
                        return;
                    }
                }
                lock (socket)
                {
                    socket.Send(data);
                }
            }
            catch (Exception ex)
            {
                tcpLog.Error("Send Exception: " + ex);
            }
        }

        private void SetupSocket(Socket socket)
        {
            socket.LingerState = new LingerOption(true, 5);
            socket.NoDelay = true;
            socket.ReceiveBufferSize = 8192;
            socket.SendBufferSize = 8192;
#if !PocketPC
            socket.UseOnlyOverlappedIO = false;
#endif
        }

        private bool SameClient(Socket existingClient, Socket newClient)
        {
            if (existingClient.AddressFamily != newClient.AddressFamily)
            {
                return false;
            }

            if (existingClient.RemoteEndPoint != newClient.RemoteEndPoint)
            {
                return (false);
            }

            return (true);
        }

        private UInt32 GetNextClientId(Socket client)
        {
            UInt32 result = nextClientId;

            lock (connectedClients)
            {
                foreach (UInt32 clientId in connectedClients.Keys)
                {
                    if (SameClient(connectedClients[clientId], client))
                    {
                        lock (connectedClients[result])
                        {
                            connectedClients[result].Close();
                        }
                        return clientId;
                    }
                }

                while (connectedClients.ContainsKey(result))
                    result++;

                nextClientId = result + 1;

                return result;
            }
        }
        #endregion

        #region Callbacks        
        protected virtual void AcceptCallback(IAsyncResult ar)
        {
            if (!listening || disposed)
            {
                return;
            }

            Socket accept = (Socket)ar.AsyncState;

            try
            {                
                accept.BeginAccept(new AsyncCallback(AcceptCallback), accept);
                
                Socket client = accept.EndAccept(ar);

                if (client == null)
                {
                    return;
                }

                this.SetupSocket(client);

                UInt32 clientId = GetNextClientId(client);

                lock (connectedClients)
                {
                    connectedClients.Add(clientId, client);

                    tcpLog.Info(string.Format("TCP server accept connection from {0} and client ID as {1}.", client.ToString(), clientId.ToString()));
                }

                if (ClientConnectedEvent != null)
                    ClientConnectedEvent(this, clientId);                
                
                ServerReceiveDataState state = new ServerReceiveDataState(clientId);
                client.BeginReceive(state.Buffer, 0, ReceiveDataState.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                tcpLog.Error("AcceptCallback exception: " + ex);
            }
        }

        protected virtual void SendCallback(IAsyncResult ar)
        {
            if (disposed)
            {
                return;
            }

            try
            {
                SendDataState state = (SendDataState)ar.AsyncState;  

                Socket client;
                lock (connectedClients)
                {
                    if (!connectedClients.TryGetValue(state.ClientId, out client))
                    {
                        tcpLog.Error(string.Format("Can not find client ID as {0}.", state.ClientId.ToString()));
                        return;
                    }
                }
                int bytesSent = 0;
                lock (client)
                {
                    bytesSent = client.EndSend(ar);
                }                                

                if (bytesSent == state.Message.Total)
                {
                    if (MessageSentEvent != null)
                    {
                        MessageSentEvent(this, state.ClientId, state.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                tcpLog.Error("SendCallback Exception: " + ex);
            }
        }

        protected virtual void ReceiveCallback(IAsyncResult ar)
        {
            if (!listening || disposed)
            {
                return;
            }

            ServerReceiveDataState state = (ServerReceiveDataState)ar.AsyncState;  

            Socket client;
            lock (connectedClients)
            {
                if (!connectedClients.TryGetValue(state.ClientId, out client))
                {
                    return;
                }
            }
            try
            {
                int totalBytesReceived = 0;

                lock (client)
                {
                    totalBytesReceived = client.EndReceive(ar);
                }                

                if (totalBytesReceived > 0)
                {
                    int totalBytesParsed = 0;
                    do
                    {
                        int bytesParsed = state.Message.Append(state.Buffer, totalBytesReceived - totalBytesParsed);

                        totalBytesParsed += bytesParsed;
                        if (state.Message.Completed && this.MessageReceivedEvent != null)
                        {
                            this.MessageReceivedEvent(this, state.ClientId, state.Message);
                        }

                        if (totalBytesReceived - totalBytesParsed > 0)
                        {
                            state.Message = new StreamMessage();
                            Array.Copy(state.Buffer, bytesParsed, state.Buffer, 0, totalBytesReceived - totalBytesParsed);
                        }
                    } while (totalBytesParsed < totalBytesReceived);

                    if (state.Message.Completed)
                    {
                        state = new ServerReceiveDataState(state.ClientId);
                    }

                    lock (client)
                    {
                        client.BeginReceive(state.Buffer, 0, ReceiveDataState.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                    }                    
                }
                else  
                {
                    //client is no longer
                    lock (connectedClients)
                    {
                        connectedClients.Remove(state.ClientId);

                        tcpLog.Info(string.Format("Client ID {0} has been removed due to totalBytesReceived < 0.", state.ClientId.ToString()));
                    }

                    if (ClientDisconnectedEvent != null)
                    {
                        ClientDisconnectedEvent(this, state.ClientId);
                    }
                }
            }
            catch (Exception ex)
            {
                tcpLog.Error("ReceiveCallback exception: " + ex);
                //client is no longer
                lock (connectedClients)
                {
                    connectedClients.Remove(state.ClientId);
                    tcpLog.Info(string.Format("Client ID {0} has been removed due to Exception {1}.", state.ClientId.ToString(), ex.Message));
                }

                if (ClientDisconnectedEvent != null)
                {
                    ClientDisconnectedEvent(this, state.ClientId);
                }
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.Stop();
            listener.Close();
            disposed = true;
        }

        #endregion
    }

    public class SendDataState
    {
        #region Private full properties
        private UInt32 clientId;
        private StreamMessage message;
        #endregion

        #region Constructors
        public SendDataState(UInt32 clientId, StreamMessage message)
        {
            this.clientId = clientId;
            this.message = message;
        }
        #endregion

        #region Public properties

        public UInt32 ClientId
        {
            get
            {
                return clientId;
            }
        }

        public StreamMessage Message
        {
            get
            {
                return message;
            }
        }
        #endregion
    }

    public class ReceiveDataState
    {
        public const int BufferSize = 50 * 1024;

        #region Private full properties
        private byte[] buffer;
        private StreamMessage message;
        #endregion

        #region Constructors
        public ReceiveDataState()
        {
            buffer = new byte[BufferSize];
            message = new StreamMessage();
        }
        #endregion

        #region Public properties

       /// <summary>
        /// Gets the message.
       /// </summary>
       /// <value>The message.</value>
        public StreamMessage Message
        {
            get { return message; }
            set { message = value; }
        }

        public byte[] Buffer
        {
            get
            {
                return buffer;
            }
        }
        #endregion 
    }

    public class ServerReceiveDataState : ReceiveDataState
    {
        #region Private full properties
        private UInt32 clientId;
        #endregion

        #region Constructors
        public ServerReceiveDataState(UInt32 clientId)
        {
            this.clientId = clientId;
        }
        #endregion

        #region Public properties

        public UInt32 ClientId
        {
            get
            {
                return clientId;
            }
        }
        #endregion 
    }
}

/*
 * Runs a TcpServer that, while listening, also joins a multicast group and answers each datagram
 * there with the serialized bytes of its own listening end point, sent back to the sender. Start
 * opens the multicast connection before the base listener starts, and Stop unhooks and disposes it
 * before stopping the listener. An optional validation delegate decides, request by request,
 * whether to answer. TcpConnection.FindServers sends these requests and decodes the replies.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Ralronix.Core.Communication
{
    public delegate bool ValidateRequestDelegate(IPEndPoint client, byte[] request);  
    public delegate void DataReceivedDelegate(UdpConnection sender, DataEventArgs e);
    public delegate void ExceptionDelegate(UdpConnection sender, Exception ex);

    /// <summary>
    /// TCP server that answers multicast discovery requests with its local end point.
    /// </summary>
    public sealed class AutoDiscoverTcpServer : TcpServer
    {
        /// <summary>
        /// Recreated on every Start and disposed on Stop, so it exists only while the server is
        /// listening.
        /// </summary>
        private MulticastConnection multicastConnection;

        /// <summary>
        /// Kept as a single instance so that Stop removes exactly the handler that Start added.
        /// </summary>
        private DataReceivedDelegate multicastDataReceivedDelegate;

        private IPEndPoint groupEndPoint;
        /// <summary>
        /// When this is null, every request is answered.
        /// </summary>
        private ValidateRequestDelegate requestValidation;
        
        /// <param name="groupEndPoint">The IP address and port number of the multicast group to join.</param>
        public AutoDiscoverTcpServer(IPEndPoint groupEndPoint)
            : this(groupEndPoint, 0)
        {
        }

        public AutoDiscoverTcpServer(IPEndPoint groupEndPoint, int serverPort)
            : this(groupEndPoint, null, serverPort)
        {
        }

        public AutoDiscoverTcpServer(IPEndPoint groupEndPoint, IPEndPoint serverAddress)
            : this(groupEndPoint, serverAddress.Address, serverAddress.Port)
        {
        }

        public AutoDiscoverTcpServer(IPEndPoint groupEndPoint, IPAddress serverAddress, int serverPort)
            : base(serverAddress, serverPort)
        {
            this.groupEndPoint = groupEndPoint;            

            multicastDataReceivedDelegate = new DataReceivedDelegate(multicastConnection_DataReceivedEvent);
        }

        public override void Start()
        {
            if (Listening)
            {
                return;
            }

            try
            {
                // Created before base.Start, so if joining the group fails the server stays not
                // listening.
                multicastConnection = new MulticastConnection(groupEndPoint);
                multicastConnection.DataReceivedEvent += multicastDataReceivedDelegate;

                base.Start();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void Stop()
        {
            if (!Listening)
            {
                return;
            }

            try
            {
                multicastConnection.DataReceivedEvent -= multicastDataReceivedDelegate;
                multicastConnection.Dispose();
            }
            finally
            {
                // Runs in finally, so the listener and all client sockets are closed even if
                // disposing the multicast connection throws.
                base.Stop();
            }
        }

        public void RegisterClientValidationMethod(ValidateRequestDelegate validationMethod)
        {
            //asign whatever we get, allow null
            requestValidation = validationMethod;
        }

        private void multicastConnection_DataReceivedEvent(UdpConnection sender, DataEventArgs e)
        {

            try
            {
                if (requestValidation != null)
                    if (!requestValidation(e.Remote, e.Data))
                        return;
                
                // The reply payload is the raw SocketAddress bytes. Its first two bytes hold the
                // address family, which FindServersThread checks before it takes the port from the
                // rest.
                SocketAddress sockAddr = this.LocalEndPoint.Serialize();
                byte[] endPoint = new byte[sockAddr.Size];
                
                for (int i = 0; i < sockAddr.Size; i++)
                {
                    endPoint[i] = sockAddr[i];
                }

                // The reply goes back through the multicast connection to the requester's end
                // point. An exception here or in the validation delegate drops only this one
                // request.
                sender.Send(endPoint, e.Remote);

            }
            catch (Exception)
            {

            }
        }        
    }
}

/*
 * Client entry point, visible to COM, for reaching a Surveyor server. Callers first call
 * Initialize with the server URI. Connect then activates the remote PublicInterface over TCP,
 * passes it the key, and wraps the Environment it returns in an EnvironmentProxy. The static
 * FindServers methods discover servers by sending a request over UDP and parsing each reply's
 * endpoint. The class also opens, closes and signals one simple status form per frame name, backed
 * by the connected environment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using Ralronix.Common.Communication;
using System.Net;
using Ralronix.Surveyor.ObjectModel;
using System.Net.Mime;
using System.Net.NetworkInformation;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;

using Ralronix.Surveyor.Forms;
using System.Runtime.Remoting.Proxies;
using Ralronix.Surveyor.Configuration;
using System.Drawing;

namespace Ralronix.Surveyor
{
    [ComVisible(true)]
    [Guid("1898943D-2E03-4c99-8ABB-E72F61B68D06")]
    [ProgId("Ralronix.Surveyor.SurveyorPublicInterface")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SurveyorPublicInterface : ISurveyorPublicInterface
    {
        private PublicInterface _publicInterface;
        Uri _uri;
        private EnvironmentProxy _environment;
        /// <summary>
        /// Holds at most one open form per frame name; the open and close methods keep it in step
        /// with the forms shown.
        /// </summary>
        Dictionary<String, SimpleFrameStatusForm> _formsByFrameName;

        public Boolean Connected
        {
            // Besides the remote Connected flag, reading Running makes a round trip to the
            // environment. Any exception, including a null _environment before Connect, yields
            // false.
            get
            {
                if ( _publicInterface != null)
                {
                    try
                    {
                       Boolean connected = _publicInterface.Connected;
                       Boolean p = _environment.Running;
                       return connected;
                    }
                    catch
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        public EnvironmentProxy Environment
        {
            get
            {
                // Throws until Connect has completed.
                if (_environment == null)
                    throw new InvalidOperationException("Connect method has not been called.");
                return _environment;
            }
        }

        IEnvironment ISurveyorPublicInterface.Environment
        {
            get { return Environment; }
        }

        public SurveyorPublicInterface()
        {
            _formsByFrameName = new Dictionary<string, SimpleFrameStatusForm>();
        }

        public void Connect(String key)
        {
            // Initialize must be called first. IPAddress.Parse requires the URI host to be a
            // literal IP address; a host name throws FormatException.
            if (_uri == null)
                throw new InvalidOperationException("Initialize method has not been called");
            _publicInterface = RemoteTcpActivator<PublicInterface>.GetObject(_uri);
            _environment = new EnvironmentProxy(_publicInterface.Connect(key), IPAddress.Parse(_uri.Host));
        }

        public void Initialize( Uri uri )
        {
            _uri = uri;
        }

        public void Initialize(String uri)
        {
            _uri = new Uri(uri);
        }
        
        /// <summary>
        /// Defaults: 3000 ms timeout, at most one server, one default endpoint.
        /// </summary>
        public static ServerInformation[] FindServers()
        {
            return FindServers(3000, 1, new IPEndPoint[] { new IPEndPoint(IPAddress.Parse("224.0.0.200"), 55555) } );
        }

        public static ServerInformation[] FindServers(Int32 timeOut)
        {
            return FindServers(timeOut, 1, new IPEndPoint[] { new IPEndPoint(IPAddress.Parse("224.0.0.200"), 55555) });
        }
        
        public static ServerInformation[] FindServers(Int32 timeOut, Int32 maxServers)
        {
            return FindServers(timeOut, maxServers, new IPEndPoint[] { new IPEndPoint(IPAddress.Parse("224.0.0.200"), 55555) } );
        }
        
        public static ServerInformation[] FindServers(Int32 timeOut, Int32 maxServers, IPEndPoint[] multicastEndPoint)
        {
            // Started before the request is sent, so the timeout covers the send as well as the
            // wait for replies.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            // maxServers is also the list capacity; a negative value throws here, outside the try
            // block.
            List<ServerInformation> detectorServers = new List<ServerInformation>(maxServers);

            // Port 0 binds an ephemeral local port, and replies come back to it.
            UdpClient client = new UdpClient(0);

            try
            {
                Byte[] requestMessage = System.Text.Encoding.ASCII.GetBytes("PI Server Information Request");
                foreach (IPEndPoint ep in multicastEndPoint)
                {
                    client.Send(requestMessage, requestMessage.Length, ep);
                }
                // Polls every 10 ms and stops once maxServers replies are collected or timeOut
                // milliseconds have elapsed.
                while (detectorServers.Count < maxServers && stopWatch.Elapsed.TotalMilliseconds < timeOut)
                {
                    if (client.Available > 0)
                    {
                        IPEndPoint serverRemoteEnd = null;
                        Byte[] rawResponse = client.Receive(ref serverRemoteEnd);
                        // The reply is read as a raw socket address whose first two bytes give the
                        // address family. Every byte is copied into a SocketAddress and turned
                        // into an endpoint.
                        AddressFamily fam = (AddressFamily)BitConverter.ToInt16(rawResponse, 0);
                        SocketAddress rawIPEndPoint = new SocketAddress(fam, rawResponse.Length);
                        for (Int32 i = 0; i < rawResponse.Length; i++)
                        {
                            rawIPEndPoint[i] = rawResponse[i];
                        }
                        IPEndPoint pdEndPoint = (IPEndPoint)serverRemoteEnd.Create(rawIPEndPoint);

                        ServerInformation server = new ServerInformation();
                        server.HostName = String.Empty;
                        try
                        {
                            // Reverse DNS lookup of the sender; if it fails, a fixed placeholder
                            // text is stored instead of a name.
                            IPHostEntry hostEntry = System.Net.Dns.GetHostByAddress(serverRemoteEnd.Address);
                            server.HostName = hostEntry.HostName;
                        }
                        catch
                        {
                            server.HostName = "Couln't resolve";
                        }
                        // Only the port comes from the reply; the address is the one the UDP
                        // datagram arrived from.
                        server.ServerEndPoint = new IPEndPoint(serverRemoteEnd.Address, pdEndPoint.Port);
                        server.PublicInterfaceUri = new Uri( String.Format( "tcp://{0}:{1}/SurveyorPublicInterface", serverRemoteEnd.Address,pdEndPoint.Port) );
                        detectorServers.Add(server);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                client.Close();
            }
            return detectorServers.ToArray();
        }

        public void OpenSimpleFrameStatusForm(String frameName, Int32 locationX, Int32 locationY, Int32 width, Int32 height)
        {
            // Closes any existing form for this name first, so the Add below cannot hit a
            // duplicate key.
            CloseSimpleFrameStatusForm(frameName);
            SimpleFrameStatusForm form = new SimpleFrameStatusForm();
            form.Initialize(frameName, _environment);
            form.Location = new Point(locationX, locationY);
            // Sizes are clamped to at least 750×39. For example, a request of 600×20 becomes
            // 750×39.
            if (height < 39)
                height = 39;
            if (width < 750)
                width = 750;
            form.Size = new Size(width, height);
            _formsByFrameName.Add(frameName, form);
            form.Show();
        }

        public void CloseSimpleFrameStatusForm(String frameName)
        {
            // No effect when no form is open for the name.
            if (_formsByFrameName.ContainsKey(frameName))
            {
                _formsByFrameName[frameName].Close();
                _formsByFrameName.Remove(frameName);
            }
        }

        public void IndicatePointCapturedForFrameOnForm(string frameName)
        {
            // Signals the open form for that frame, and does nothing if none is open.
            if (_formsByFrameName.ContainsKey(frameName))
            {
                _formsByFrameName[frameName].PointCaptured();
            }
        }
    }
}

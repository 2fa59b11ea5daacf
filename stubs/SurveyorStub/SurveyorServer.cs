// Stand-in for the Surveyor positioning server: the remoting channel, the published
// PublicInterface and the UDP discovery responder, all on 127.0.0.1.
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Text;
using System.Threading;
using Ralronix.Surveyor.Configuration;
using Ralronix.Surveyor.ObjectModel;
using Environment = Ralronix.Surveyor.ObjectModel.Environment;

namespace Ralronix.Surveyor.Stub
{
    /// <summary>
    /// Usable in-process (tests, best from another AppDomain so that the client gets remote
    /// objects, not the server's own) and from Program. Start serves
    /// tcp://127.0.0.1:port/SurveyorPublicInterface; Stop disconnects every object and closes
    /// every socket.
    /// </summary>
    public class SurveyorServer : MarshalByRefObject, IDisposable
    {
        public const int DefaultDiscoveryPort = 55555;
        public const string ObjectUri = "SurveyorPublicInterface";

        private static int channelCount;

        private int _port;
        private int _discoveryPort;
        private TcpChannel _channel;
        private UdpClient _discovery;
        private PublicInterfaceServer _publicInterface;

        public EnvironmentServer Environment { get; private set; }

        public int Port { get { return _port; } }

        public int DiscoveryPort { get { return _discoveryPort; } }

        public Uri Uri
        {
            get { return new Uri(String.Format("tcp://127.0.0.1:{0}/{1}", _port, ObjectUri)); }
        }

        /// <param name="port">The remoting port; 0 lets the system choose.</param>
        /// <param name="discoveryPort">The UDP port answering discovery requests; 0 lets the system choose.</param>
        public SurveyorServer(int port, int discoveryPort)
        {
            _port = port;
            _discoveryPort = discoveryPort;
            Environment = new EnvironmentServer();
        }

        public static FrameConfiguration NewFrameConfiguration(string name)
        {
            FrameConfiguration config = new FrameConfiguration();
            config.Name = name;
            ProbeTip tip = new ProbeTip();
            tip.Name = "Tip1";
            tip.Z = -50.0;
            config.ProbeTips.Add(tip);
            return config;
        }

        public void Start()
        {
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            IDictionary properties = new Hashtable();
            properties["name"] = "SurveyorStub" + Interlocked.Increment(ref channelCount);
            properties["port"] = _port;
            properties["bindTo"] = "127.0.0.1";
            properties["machineName"] = "127.0.0.1";
            _channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
            ChannelServices.RegisterChannel(_channel, false);
            if (_port == 0)
                _port = new Uri(_channel.GetUrlsForUri(ObjectUri)[0]).Port;

            _publicInterface = new PublicInterfaceServer(Environment);
            RemotingServices.Marshal(_publicInterface, ObjectUri);
            Environment.Open();

            _discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, _discoveryPort));
            _discoveryPort = ((IPEndPoint)_discovery.Client.LocalEndPoint).Port;
            _discovery.BeginReceive(OnDiscoveryRequest, _discovery);
        }

        /// <summary>
        /// Answers "PI Server Information Request" with the raw socket address of the remoting
        /// channel; the client takes the port from it and the address from the datagram's sender.
        /// </summary>
        private void OnDiscoveryRequest(IAsyncResult result)
        {
            UdpClient udp = (UdpClient)result.AsyncState;
            IPEndPoint client = null;
            byte[] request;
            try
            {
                request = udp.EndReceive(result, ref client);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            if (Encoding.ASCII.GetString(request) == "PI Server Information Request")
            {
                SocketAddress address = new IPEndPoint(IPAddress.Loopback, _port).Serialize();
                byte[] reply = new byte[address.Size];
                for (int i = 0; i < reply.Length; i++)
                    reply[i] = address[i];
                udp.Send(reply, reply.Length, client);
            }
            udp.BeginReceive(OnDiscoveryRequest, udp);
        }

        public void Stop()
        {
            if (_channel == null)
                return;
            _discovery.Close();
            Environment.Close();
            RemotingServices.Disconnect(_publicInterface);
            ChannelServices.UnregisterChannel(_channel);
            _channel = null;
        }

        public void Dispose()
        {
            Stop();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// The published singleton; any key is accepted, since no caller defines one.
    /// </summary>
    public class PublicInterfaceServer : PublicInterface
    {
        private EnvironmentServer _environment;

        public PublicInterfaceServer(EnvironmentServer environment)
        {
            _environment = environment;
        }

        public override bool Connected
        {
            get { return true; }
        }

        public override Environment Connect(string key)
        {
            return _environment;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}

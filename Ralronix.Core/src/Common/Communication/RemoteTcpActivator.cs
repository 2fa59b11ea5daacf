using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace Ralronix.Common.Communication
{
    /// <summary>
    /// Gets a proxy to a well-known object served over a TCP remoting channel.
    /// </summary>
    public static class RemoteTcpActivator<T>
    {
        public static T GetObject(Uri uri)
        {
            RemoteTcpChannel.Register();
            return (T)Activator.GetObject(typeof(T), uri.ToString());
        }
    }

    /// <summary>
    /// The one TCP channel of this process. It listens too (on a port the system picks), so the
    /// server can call back into this process for lease sponsors and event shims.
    /// </summary>
    internal static class RemoteTcpChannel
    {
        private static readonly object syncRoot = new object();
        private static TcpChannel channel;

        public static void Register()
        {
            lock (syncRoot)
            {
                if (channel != null)
                    return;

                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                // Full is needed to receive the ObjRefs of sponsors and delegates.
                serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();

                IDictionary properties = new Hashtable();
                properties["name"] = "RemoteTcpActivator";
                properties["port"] = 0;
                channel = new TcpChannel(properties, clientProvider, serverProvider);
                ChannelServices.RegisterChannel(channel, false);
            }
        }
    }
}

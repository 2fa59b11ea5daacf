using System;
using System.Net;
using System.Net.Sockets;

namespace Ralronix.Core.Communication
{
    /// <summary>
    /// A UdpConnection that receives the datagrams sent to a multicast group: it binds the group's
    /// port on every interface and joins the group. A unicast address is treated as plain UDP:
    /// the connection binds that address and port.
    /// </summary>
    public class MulticastConnection : UdpConnection
    {
        private IPAddress groupAddress;

        public MulticastConnection(IPEndPoint groupEndPoint)
            : base(IsMulticast(groupEndPoint.Address) ? new IPEndPoint(IPAddress.Any, groupEndPoint.Port) : groupEndPoint)
        {
            if (IsMulticast(groupEndPoint.Address))
            {
                groupAddress = groupEndPoint.Address;
                Client.JoinMulticastGroup(groupAddress);
            }
        }

        public override void Dispose()
        {
            if (groupAddress != null)
            {
                try
                {
                    Client.DropMulticastGroup(groupAddress);
                }
                catch (ObjectDisposedException)
                {
                }
                groupAddress = null;
            }
            base.Dispose();
        }

        private static bool IsMulticast(IPAddress address)
        {
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
                return address.IsIPv6Multicast;
            return (address.GetAddressBytes()[0] & 0xF0) == 0xE0;
        }
    }
}

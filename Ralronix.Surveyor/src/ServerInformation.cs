/*
 * Bundles a server's host name, endpoint and public interface URI.
 */
using System;
using System.Net;

namespace Ralronix.Surveyor {
    public struct ServerInformation {
        public string HostName;
        public IPEndPoint ServerEndPoint;
        public Uri PublicInterfaceUri;
    }
}

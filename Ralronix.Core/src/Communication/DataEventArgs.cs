/*
 * Event payload that pairs a remote IP endpoint with a byte array; both references are stored as
 * given and returned unchanged by the read-only properties.
 */
using System;
using System.Net;

namespace Ralronix.Core.Communication
{
    public class DataEventArgs : EventArgs
    {
        IPEndPoint remote;
        byte[] data;

        public DataEventArgs(IPEndPoint remote, byte[] data)
        {
            this.remote = remote;
            this.data = data;
        }

        public IPEndPoint Remote
        {
            get { return this.remote; }
        }

        public byte[] Data
        {
            get { return this.data; }
        }

    }
}

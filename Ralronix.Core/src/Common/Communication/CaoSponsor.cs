using System;
using System.Runtime.Remoting.Lifetime;

namespace Ralronix.Common.Communication
{
    /// <summary>
    /// Keeps a client-activated or returned remote object alive: registered with the object's
    /// lease, the server asks it for a renewal whenever the lease runs out.
    /// </summary>
    public class CaoSponsor : ClientSponsor
    {
        /// <param name="renewalTime">The time each renewal adds to the lease.</param>
        public CaoSponsor(TimeSpan renewalTime)
            : base(renewalTime)
        {
        }

        /// <summary>
        /// The sponsor lives as long as its holder; its own lease never runs out (Mono's
        /// ClientSponsor would otherwise give it a default one).
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}

using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Net.Sockets;

namespace MiraTro
{
	/// <summary>
	/// This class examines remotable objects to see if they remotely accessible (static not 100%)
	/// 
	/// Revised: 9/2/2004
	/// </summary>
	public class ConnectionPeeker
	{
		/// <summary>
		/// Check to see if a connection to the remotable is viable (calls on property)
		/// </summary>
		/// <param name="target">this is a remotable object</param>
		/// <returns>if the connection is up</returns>
		public static bool CheckTargetConnection(Object target)
		{
			// A fresh peeker for each call gives every check its own events and status flag, so
			// concurrent static checks never share them.
			ConnectionPeeker peeker = new ConnectionPeeker();

			return peeker.CheckConnection(target);
		}

		/// <summary>
		/// peek to see if we have a remotable object that is
		/// 1. a proxy 
		/// and 
		/// 2. can be access at least one property successfully within the ping timeout
		/// </summary>
		/// <param name="target">this is a remotable object</param>
		/// <returns>if the connection is up</returns>
		public bool CheckConnection(Object target)
		{
			// Targets that are not transparent proxies are local, so reachable, and are not pinged.
			try
			{
				connectionOK = !RemotingServices.IsTransparentProxy(target);

				// Is it a proxy at all
				if(RemotingServices.IsTransparentProxy(target) == true)
				{
					// Call the peek method (in a runner thread)
					ThreadPool.QueueUserWorkItem(
						new WaitCallback(this.PingTheResource),
						target);

					// wait for peek thread to start
					checkingEvent.WaitOne();

					// wait for peek to get to remote object
					if(checkedEvent.WaitOne(pingTimeout, true) == false)
					{
						// if they didn't respond within a time limit
						connectionOK = false;
					}
				}
			}
			finally
			{
				// reset the events
				checkingEvent.Reset();
				checkedEvent.Reset();
			}

			// send tha status to the caller
			return connectionOK;
		}

		// decelare member event
		private ManualResetEvent checkingEvent = new ManualResetEvent(false);

		// decelare member event
		private ManualResetEvent checkedEvent = new ManualResetEvent(false);

		/// <summary>
		/// static is peeker allowed some time to connect and response
		/// </summary>
		public static int PingTimeout
		{
			get { return pingTimeout; }
			// This timeout is in milliseconds, 500 by default. It is static, so every peeker uses
			// it for all later checks.
			set { pingTimeout = value; }
		}

		/// <summary>
		/// see if we can accxess one of the remotable object's properties 
		/// note: we don't know the names of them all so we'll just grab the one that comes back first
		/// </summary>
		private void PingTheResource(Object target)
		{
			// This runs on a thread-pool thread. It reads whichever property reflection lists
			// first. checkedEvent is set only after a successful read, so a failed read or a type
			// with no properties leaves the caller waiting the full timeout.
			try
			{
				// take the type of the remotable proxy
				Type type = target.GetType();

				// and grab the properties of it
				PropertyInfo[] propertyInfo = type.GetProperties();

				// signal that we've started
				checkingEvent.Set();

				// if we have some properties
				if(propertyInfo.Length > 0)
				{
					// grab one
					PropertyInfo property = propertyInfo[0];

					// and try to access it
					property.GetValue(target, new Object[0]);

					// signal good to go
					connectionOK = true;

					// signal we've finish checking
					checkedEvent.Set();
				}
			}
			catch(System.Net.Sockets.SocketException)
			{
				connectionOK = false;
			}
			catch(System.Exception)
			{
				connectionOK = false;
			}
		}

		// default init timer
		private static int pingTimeout = 500;

		// remoting connection flag
		private bool connectionOK = false;
	};

}

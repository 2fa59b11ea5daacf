/*
 * Context property named "License". For its context it places a LicenseSink in front of the next
 * server context sink, passing on the name of the property used to tell an object its licence is
 * lost. It accepts every new context and does nothing on Freeze.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using Obratec.Logging;
using System.Runtime.Remoting.Lifetime; 
namespace Obratec.License
{
	/// <summary>
	/// The LicenseProperty allows a license sink to intercept messages coming in.
	/// </summary>	
	public class LicenseProperty : IContextProperty, IContributeServerContextSink
	{
		private string name = null;
		protected string lostLicenseNotificationPropertyName; 

		public LicenseProperty(string lostLicenseNotificationPropertyName)
		{
			this.name = "License";
			this.lostLicenseNotificationPropertyName = lostLicenseNotificationPropertyName;
		}

		#region IContributeServerSink
		public IMessageSink GetServerContextSink(IMessageSink nextSink)
		{
			// A new LicenseSink is created on each call, wrapping the given sink.
			return new LicenseSink(nextSink, lostLicenseNotificationPropertyName);
		}

		#endregion

		#region IContextProperty
		public bool IsNewContextOK(Context newCtx)
		{
			return true;
		}

		public void Freeze(Context newContext)
		{
		}

		/// <summary>
		/// Name property for the ContextProperty
		/// </summary>
		public string Name
		{
			get{return name;}
			set{name = value;}
		}

		#endregion
	}
}

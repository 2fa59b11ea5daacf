using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
using Obratec.Logging;

namespace Obratec.License
{
	public class LicenseSink : IMessageSink
	{
        [NonSerialized()]
        private Log vtkLog = new Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
		private IMessageSink   nextMessageSink; 
		private	object ownerObject;
		private string lostLicenseNotificationPropertyName;

		#region Constructors

		public LicenseSink(IMessageSink nextMessageSink, string lostLicenseNotificationPropertyName)
		{
		}

		#endregion
		#region Properties

		public System.Runtime.Remoting.Messaging.IMessageSink NextSink
        {
            get
            {
                return null;
            }
        }
			
		#endregion
		#region Methods
		public IMessage SyncProcessMessage( IMessage msg )
		{
			return null;

		}

		public IMessageCtrl AsyncProcessMessage( IMessage msg, IMessageSink replySink )
		{
			return null; //is not allowed
		}


		private void HandleObjectAction( IMessage msg, string assemblyName, string typeName, string methodName )
		{
		}


		private string GetMethodName( IMethodMessage methodMessage )
		{
			return "";

		}

		private string GetTypeName( IMethodMessage methodMessage )
		{
			return "";

		}

		private string GetAssemblyName( IMethodMessage methodMessage )
		{
			return "";

		}


		private static string GetExceptionName( IMethodReturnMessage returnedMessage )
		{
			return "";

		}

		private static string GetExceptionMessage( IMethodReturnMessage returnedMessage )
		{
			return "";

		}
		#endregion

	}

}

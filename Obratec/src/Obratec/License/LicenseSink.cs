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
			this.nextMessageSink = nextMessageSink;
			this.lostLicenseNotificationPropertyName = lostLicenseNotificationPropertyName;
		}

		#endregion
		#region Properties

		public System.Runtime.Remoting.Messaging.IMessageSink NextSink
        {
            get
            {
                return nextMessageSink;
            }
        }
			
		#endregion
		#region Methods
		/// <summary>
		/// A call on the licensed object, and its creation, go on only while the licence named
		/// after its type can be leased from the licence manager; otherwise they return a
		/// LicenseException.
		/// </summary>
		public IMessage SyncProcessMessage( IMessage msg )
		{
			IMethodCallMessage call = msg as IMethodCallMessage;
			if (call != null)
			{
				string typeName = GetTypeName(call);
				LicenseManager manager = LicenseManager.Current;
				Obratec.Resources.Resource license = manager == null ? null : manager.Lease(typeName);
				if (license == null)
				{
					HandleObjectAction(msg, GetAssemblyName(call), typeName, GetMethodName(call));
					System.ComponentModel.LicenseException refused = new System.ComponentModel.LicenseException(Type.GetType(call.TypeName), ownerObject, "No licence for " + typeName);
					// A creation has no return message of its own to carry the exception.
					if (msg is System.Runtime.Remoting.Activation.IConstructionCallMessage)
						throw refused;
					return new ReturnMessage(refused, call);
				}
				license.Dispose();
			}

			IMessage reply = nextMessageSink.SyncProcessMessage(msg);
			IMethodReturnMessage returned = reply as IMethodReturnMessage;
			if (returned != null && returned.Exception != null)
				vtkLog.Debug(GetExceptionName(returned) + ": " + GetExceptionMessage(returned));
			return reply;
		}

		public IMessageCtrl AsyncProcessMessage( IMessage msg, IMessageSink replySink )
		{
			return null; //is not allowed
		}


		/// <summary>
		/// Logs a refused call and tells the object that its licence is lost, through its property
		/// of the notification name where it has one.
		/// </summary>
		private void HandleObjectAction( IMessage msg, string assemblyName, string typeName, string methodName )
		{
			vtkLog.Info("No licence: " + assemblyName + " " + typeName + "." + methodName + " refused");
			try
			{
				if (ownerObject == null)
					ownerObject = Obratec.Common.ServerSinkHelper.GetTargetObject(nextMessageSink, msg);
				PropertyInfo property = ownerObject == null || lostLicenseNotificationPropertyName == null ? null :
					ownerObject.GetType().GetProperty(lostLicenseNotificationPropertyName, typeof(bool));
				if (property != null && property.CanWrite)
					property.SetValue(ownerObject, true, null);
			}
			catch (Exception e)
			{
				vtkLog.Error("Licence loss not notified", e);
			}
		}


		private string GetMethodName( IMethodMessage methodMessage )
		{
			return methodMessage.MethodName;

		}

		/// <summary>
		/// The full type name, without the assembly part of TypeName.
		/// </summary>
		private string GetTypeName( IMethodMessage methodMessage )
		{
			return methodMessage.TypeName.Split(',')[0].Trim();

		}

		private string GetAssemblyName( IMethodMessage methodMessage )
		{
			string[] parts = methodMessage.TypeName.Split(',');
			return parts.Length > 1 ? parts[1].Trim() : "";

		}


		private static string GetExceptionName( IMethodReturnMessage returnedMessage )
		{
			return returnedMessage.Exception.GetType().Name;

		}

		private static string GetExceptionMessage( IMethodReturnMessage returnedMessage )
		{
			return returnedMessage.Exception.Message;

		}
		#endregion

	}

}

/*
 * Finds the server object behind a .NET Remoting server sink chain by reading non-public framework
 * members through reflection. The static constructor resolves these members once and throws
 * ApplicationException if any is missing, so the type fails to initialise on a runtime without
 * them. GetTargetObject takes the last sink of the object chain, follows NextSink to the object
 * terminator sink, and reads the server object held by its stack builder sink.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;

namespace Obratec.Common
{
	public class ServerSinkHelper
	{
		/// <summary>
		/// Covers both public and non-public instance members, because the members looked up are
		/// internal to the framework.
		/// </summary>
		private const BindingFlags BINDING_FLAGS = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public; 

		private static Type _serverContextTerminatorSinkType;
		private static MethodInfo _getObjectChainMethod;
		private static Type _serverObjectTerminatorSinkType;
		private static FieldInfo _stackBuilderSinkField;
		private static FieldInfo _serverField;
		private static FieldInfo _serverObjectField;
 
		static ServerSinkHelper()
		{
			_serverContextTerminatorSinkType = 
				Type.GetType( "System.Runtime.Remoting.Messaging.ServerContextTerminatorSink, mscorlib");
			if( _serverContextTerminatorSinkType == null )
			{
				throw new ApplicationException( "Failed to load System.Runtime.Remoting.Messaging.ServerContextTerminatorSink type" );
			}
			_getObjectChainMethod = 
				_serverContextTerminatorSinkType.
				GetMethod( "GetObjectChain", BINDING_FLAGS );
			if( _getObjectChainMethod == null )
			{
				throw new ApplicationException( "Failed to locate ServerContextTerminatorSink.GetObjectChain method" );
			}

			_serverObjectTerminatorSinkType = 
				Type.GetType( "System.Runtime.Remoting.Messaging.ServerObjectTerminatorSink, mscorlib" );
			if( _serverObjectTerminatorSinkType == null )
			{
				throw new ApplicationException( 
					"Failed to load System.Runtime.Remoting.Messaging.ServerObjectTerminatorSink type" );
			}
			_stackBuilderSinkField = 
				_serverObjectTerminatorSinkType.GetField( "_stackBuilderSink", BINDING_FLAGS );
			if( _stackBuilderSinkField == null )
			{
				throw new ApplicationException( 
					"Failed to locate ServerObjectTerminatorSink._stackBuilderSink field" );
			}
		}

		public static object GetTargetObject( IMessageSink startSink, IMessage reqMsg )
		{
			// The last sink in the returned chain is where the walk towards the object terminator
			// sink starts.
			object[] sinks = (object[]) _getObjectChainMethod.Invoke( startSink, new object[] {null} );
			return GetTargetObject( sinks[ sinks.Length - 1 ] as IMessageSink );
		}

		/// <summary>
		/// Recurses along NextSink until it reaches the object terminator sink. Returns null if the
		/// chain ends first.
		/// </summary>
		public static object GetTargetObject( IMessageSink startSink )
		{
			if( startSink == null )
				return null;
			
			if( startSink.GetType() != _serverObjectTerminatorSinkType )
				return GetTargetObject( startSink.NextSink );

			object stackBuilderSink = _stackBuilderSinkField.GetValue( startSink );

			// The stack builder sink holds the server object in its _server field.
			if( _serverField == null )
				_serverField = stackBuilderSink.GetType().GetField( "_server", BINDING_FLAGS );
			// The _server field is looked up once, from the runtime type of the first stack
			// builder sink seen, and reused on later calls.
			return _serverField.GetValue( stackBuilderSink );

		}
	}
}

using Obratec.Resources;
using LedControls;
using LedInternal;
using Obratec.Connections;
using Obratec.Connections.Multicast;

namespace Led
{
	/// <summary>
	/// Summary description for manager.
	/// </summary>
	public class LedManager : ResourceManager
	{
		/// <summary>
		/// Raised for exceptions that occur on a connection asynchronously, outside any caller's
		/// stack.
		/// </summary>
		public event AsyncExceptionHandler CommunicationException;

		public void AddMulticastConnection(MulticastConnection connection)
		{
		}

		public void Create(string name)
		{
			
		}

		public void Create(string LedName, int Id, string host, LedConnections.ILedConnection connection)
		{		
		}

		public void Remove(string name)
		{
		}

		private void connection_CausedException(object sender, AsyncExceptionEventArgs args)
		{
		}

		/// <summary>
		/// Override of the ResourceManager factory hook; this class returns null for every name.
		/// </summary>
		protected override IResource CreateResource (string name)
		{
			return null;
		}

		/// <summary>
		/// Returns the display for the given resource name, cast to LedDisplay; here the result is
		/// always null.
		/// </summary>
		public LedDisplay Lease(string resourcename)
		{	
			return (LedDisplay)null;
		}
	
		/// <summary>
		/// Reports every name as available, whatever the name is.
		/// </summary>
		public bool IsAvailable(string name)
		{
			return (true);
		}

		/// <summary>
		/// Returns null rather than an empty array, so callers must check for null before
		/// iterating.
		/// </summary>
		public string[] AvailableResources()
		{
			return (string[])null;
		}
	}
}

using System;
using System.Timers;
using System.Collections;
using hasp;
using Obratec.Logging;

namespace Obratec.License
{
	/// <summary>
	/// Handles licensing using the hasp device.
	/// </summary>
	public class HaspHandler : ILicenseHandler, IDisposable
	{
        [NonSerialized()]
        private Log vtkLog = new Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString());
		private System.Collections.ArrayList LicensesAvailable = new System.Collections.ArrayList();
		private System.Collections.ArrayList LicensesChange = new System.Collections.ArrayList();
		private System.Collections.ArrayList ConnectedHaspKeys = new System.Collections.ArrayList();
		private System.Timers.Timer checkLicensesTimer = new System.Timers.Timer();
		private int checkLicensesDelay = 7500;
		

		public HaspHandler(string password)
		{
      
		}

		public int CheckLicensesDelay
		{
			get{return checkLicensesDelay;}
			set{checkLicensesDelay = value;}
		}

		public event LicensesChangedEventHandler Changed;

		#region ILicenseHandler Members

		public string Password
		{
			set {}
		}

		public string Name
		{
			get {return "hasp";}
		}

		public ArrayList Available
		{
			get {return LicensesAvailable;}
			set {LicensesAvailable = value;}
		}

		public ArrayList Changes
		{
			get {return null;}
		}
		
		public string[] SourceAddresses
		{
			get{return null;}
		}
		public void Dispose()
		{

		}


		public void ScanLicenseChanges()
		{
		}


		#endregion

		#region Private Methods
		/// <summary>
		/// Reports the hasp's instance state against the shared state collection.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void CheckLicensesEvent(System.Object source, ElapsedEventArgs e)
		{
	
		}
		#endregion

	}
}

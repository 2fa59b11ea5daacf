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
		private string password;
		

		/// <summary>
		/// Scans the keys that open with the password now and then every CheckLicensesDelay ms.
		/// </summary>
		public HaspHandler(string password)
		{
			this.password = password;
			ScanLicenseChanges();
			checkLicensesTimer.Interval = checkLicensesDelay;
			checkLicensesTimer.Elapsed += new ElapsedEventHandler(CheckLicensesEvent);
			checkLicensesTimer.Start();
		}

		public int CheckLicensesDelay
		{
			get{return checkLicensesDelay;}
			set
			{
				checkLicensesDelay = value;
				checkLicensesTimer.Interval = value;
			}
		}

		public event LicensesChangedEventHandler Changed;

		#region ILicenseHandler Members

		public string Password
		{
			set {password = value;}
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

		/// <summary>
		/// The licences that came or went at the last change.
		/// </summary>
		public ArrayList Changes
		{
			get {return LicensesChange;}
		}
		
		/// <summary>
		/// The keys the licences come from.
		/// </summary>
		public string[] SourceAddresses
		{
			get
			{
				lock (this)
				{
					string[] addresses = new string[ConnectedHaspKeys.Count];
					for (int i = 0; i < addresses.Length; i++)
						addresses[i] = Name + ":" + ((LicenseHaspKey)ConnectedHaspKeys[i]).KeyId;
					return addresses;
				}
			}
		}
		public void Dispose()
		{
			checkLicensesTimer.Stop();
			checkLicensesTimer.Dispose();
		}


		/// <summary>
		/// Reads the licences of every key that opens with the password; when they differ from
		/// Available, Available takes them, Changes lists what came or went and Changed is raised.
		/// A key that cannot be read gives no licence.
		/// </summary>
		public void ScanLicenseChanges()
		{
			ArrayList keys = new ArrayList();
			ArrayList found = new ArrayList();
			foreach (int keyId in LicenseHaspKey.Find(password))
			{
				LicenseHaspKey key = new LicenseHaspKey(keyId, password);
				try
				{
					key.LoadLicenses();
				}
				catch (HaspException e)
				{
					vtkLog.Error("Licence key " + keyId + " cannot be read", e);
					continue;
				}
				keys.Add(key);
				foreach (string license in key.Licenses)
				{
					if (!found.Contains(license))
						found.Add(license);
				}
			}

			ArrayList changes = new ArrayList();
			lock (this)
			{
				foreach (string license in found)
				{
					if (!LicensesAvailable.Contains(license))
						changes.Add(license);
				}
				foreach (string license in LicensesAvailable)
				{
					if (!found.Contains(license))
						changes.Add(license);
				}
				ConnectedHaspKeys = keys;
				if (changes.Count == 0)
					return;
				LicensesAvailable = found;
				LicensesChange = changes;
			}
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}


		#endregion

		#region Private Methods
		/// <summary>
		/// Scans the keys again on each tick of the timer.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void CheckLicensesEvent(System.Object source, ElapsedEventArgs e)
		{
			ScanLicenseChanges();
		}
		#endregion

	}
}

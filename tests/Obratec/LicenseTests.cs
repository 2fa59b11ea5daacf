using System;
using System.Collections;
using System.ComponentModel;
using Obratec.License;
using LicenseManager = Obratec.License.LicenseManager;
using Xunit;

namespace Obratec.Tests.Framework
{
	/// <summary>
	/// A component whose calls need the licence named after its type.
	/// </summary>
	[Obratec.License.License]
	public class LicensedCounter : ContextBoundObject
	{
		private int count;
		private bool licenseLost;

		public bool LicenseLost
		{
			get { return licenseLost; }
			set { licenseLost = value; }
		}

		public int Increment()
		{
			return ++count;
		}
	}

	/// <summary>
	/// A licence source that offers the licences it is told to.
	/// </summary>
	public class ListedLicenses : ILicenseHandler
	{
		private ArrayList available = new ArrayList();

		public event LicensesChangedEventHandler Changed;

		public string Password { set { } }
		public string Name { get { return "list"; } }
		public ArrayList Available { get { return available; } set { available = value; } }
		public ArrayList Changes { get { return new ArrayList(); } }
		public string[] SourceAddresses { get { return new string[0]; } }

		public void Offer(params string[] names)
		{
			available = new ArrayList(names);
			Changed(this, EventArgs.Empty);
		}

		public void Dispose()
		{
		}
	}

	[Collection("Licence")]
	public class LicenseTests
	{
		[Fact]
		public void DongleStandInOffersNoLicenceSoCallsAreRefused()
		{
			using (HaspHandler hasp = new HaspHandler("any password"))
			{
				LicenseManager manager = new LicenseManager(hasp);
				Assert.Empty(hasp.Available);
				Assert.Empty(manager.Resources.Available);
				Assert.Null(manager.Lease(typeof(LicensedCounter).FullName));

				Assert.Throws<LicenseException>(() => new LicensedCounter().Increment());
			}
		}

		[Fact]
		public void OfferedLicencePassesUntilWithdrawn()
		{
			ListedLicenses source = new ListedLicenses();
			LicenseManager manager = new LicenseManager(source);
			Assert.Throws<LicenseException>(() => new LicensedCounter());

			source.Offer(typeof(LicensedCounter).FullName);
			LicensedCounter counter = new LicensedCounter();
			Assert.Equal(1, counter.Increment());
			Assert.Equal(2, counter.Increment());

			LicenseResource held = (LicenseResource) manager.Lease(typeof(LicensedCounter).FullName);
			source.Offer();
			Assert.True(held.Expired);
			Assert.Throws<LicenseException>(() => counter.Increment());
		}
	}
}

/*
 * Expects a HaspHandler that offers no licences to leave LicenseManager with nothing to lease, so
 * that calling the License-attributed LicensedCounter throws LicenseException.
 */
using System;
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
	/// xUnit runs the tests of one collection one at a time, so licence tests grouped under Licence
	/// do not overlap.
	/// </summary>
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
	}
}

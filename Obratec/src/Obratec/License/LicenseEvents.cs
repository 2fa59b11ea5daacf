using System;

namespace Obratec.License
{
	/// <summary>
	/// Announces that the licences a handler finds have changed.
	/// </summary>
	public delegate void LicensesChangedEventHandler(object sender, EventArgs e);
}

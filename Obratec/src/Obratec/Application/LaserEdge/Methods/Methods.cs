namespace Obratec.Application.LaserEdge.Methods
{
	/// <summary>
	/// Tells whether a target may take the name (for instance unique within its tool).
	/// </summary>
	public delegate bool TestTargetNameValid(string name, object target);

	/// <summary>
	/// Tells whether a target may be set as a drift target, or no longer be one.
	/// </summary>
	public delegate bool TestDriftSettingValid(bool setting, object target);

	/// <summary>
	/// Tells whether a target may be set as a certification target, or no longer be one.
	/// </summary>
	public delegate bool TestCertificationSettingValid(bool setting, object target);
}

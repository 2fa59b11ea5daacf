using System.Configuration;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// Checks a request to change the operator's access level.
	/// </summary>
	public static class ChangeUserLevel
	{
		/// <summary>
		/// The operator level needs no password; a higher level needs the password set for it
		/// in the application settings ("UserLevelPassword.&lt;Level&gt;"). A level without a
		/// configured password cannot be reached.
		/// </summary>
		public static bool CheckChangeUserLevel(UserLevel level, string password)
		{
			if (level == UserLevel.Operator)
			{
				return true;
			}
			string strExpected = ConfigurationManager.AppSettings["UserLevelPassword." + level.ToString()];
			return !string.IsNullOrEmpty(strExpected) && strExpected == password;
		}
	}
}

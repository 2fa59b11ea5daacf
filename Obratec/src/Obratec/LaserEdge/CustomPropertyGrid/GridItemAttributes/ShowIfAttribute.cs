using System;
using Obratec.Logging;

namespace Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes
{
	/// <summary>
	/// Tests the value of a boolean property to see if a property should be shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ShowIfAttribute : System.Attribute
	{
		#region Member Definitions
		private string propertyToTest;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of ShowIfAttribute.
		/// </summary>
		/// <param name="propertyToTest">
		/// Specify a property of a boolean type.
		/// </param>
		public ShowIfAttribute(string propertyToTest)
		{
			this.propertyToTest = propertyToTest;
		}
		#endregion


		#region Properties
		///<summary>
		/// Returns the property specified in the constructor.
		///</summary>
		///<value>The property to test for hidden display.</value>
		public string PropertyToTest
		{
			get { return this.propertyToTest; }
		}
		#endregion
	}
}

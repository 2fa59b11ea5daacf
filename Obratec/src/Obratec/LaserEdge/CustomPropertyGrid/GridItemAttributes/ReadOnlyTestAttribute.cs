using System;
using Obratec.Logging;

namespace Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes
{
	/// <summary>
	/// Tests the value of a property to see if a property should be read-only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Interface)]
	public class ReadOnlyTestAttribute : System.Attribute
	{
		#region Member Definitions
		private string propertyToTest;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of ReadOnlyTestAttribute.
		/// </summary>
		/// <param name="propertyToTest">
		/// Specify a property that takes no parameters for testing.
		/// </param>
		public ReadOnlyTestAttribute(string propertyToTest)
		{
			this.propertyToTest = propertyToTest;
		}
		#endregion


		#region Properties
		///<summary>
		/// Returns the property specified in the constructor.
		///</summary>
		///<value>The single property to test for readonly.</value>
		public string PropertyToTest
		{
			get { return this.propertyToTest; }
		}
		#endregion
	}
}

using System;
using Obratec.Logging;
namespace Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes
{
	/// <summary>
	/// Tests the value of a property to see if a property should be visible.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Interface )]
	public class VisibleTestAttribute : System.Attribute
	{
		#region Member Definitions
		private string propertyToTest;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of VisibleTestAttribute.
		/// </summary>
		/// <param name="propertyToTest">
		/// Specify a property that takes no parameters for testing.
		/// </param>
		public VisibleTestAttribute(string propertyToTest)
		{
			this.propertyToTest = propertyToTest;
		}
		#endregion


		#region Properties
		///<summary>
		/// Returns the property specified in the constructor.
		///</summary>
		///<value>The single property to test for visibility.</value>
		public string PropertyToTest
		{
			get { return this.propertyToTest; }
		}
		#endregion
	}
}

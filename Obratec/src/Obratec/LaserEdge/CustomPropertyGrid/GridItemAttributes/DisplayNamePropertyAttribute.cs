using System;

namespace Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes
{
	/// <summary>
	/// Specifies which properties to display as the name in the property headers.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Interface)]
	public class DisplayNamePropertyAttribute : System.Attribute
	{
		#region Member Definitions
		private string property;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of DisplayNamePropertyAttribute.
		/// </summary>
		/// <param name="property">
		/// Specify the property to display as the header.
		/// </param>
		public DisplayNamePropertyAttribute(string property)
		{
			this.property = property;
		}
		#endregion


		#region Properties
		///<summary>
		/// Returns the property specified in the constructor.
		///</summary>
		///<value>The property to display as the header.</value>
		public string Property
		{
			get { return this.property; }
		}
		#endregion
	}
}

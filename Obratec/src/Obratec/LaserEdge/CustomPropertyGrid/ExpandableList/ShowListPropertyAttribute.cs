using System;

namespace Obratec.LaserEdge.CustomPropertyGrid.ExpandableList
{
	
	
	/// <summary>
	/// Sets the property to display in the expandable object converter.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
	public class ShowListPropertyAttribute : System.Attribute
	{
		#region Member Definitions
		private string[] properties;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of ShowListPropertyAttribute.
		/// </summary>
		/// <param name="properties">
		/// Specify the properties to display in the list as an array of strings.
		/// </param>
		public ShowListPropertyAttribute(params string[] properties)
		{
			this.properties = properties;
		}
		#endregion


		#region Properties
		///<summary>
		/// Returns the array of strings specified in the constructor.
		///</summary>
		///<value>The list of properties to display in the object list.</value>
		public string[] Properties
		{
			get { return this.properties; }
		}
		#endregion
	}
}

using System;

namespace Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder
{
	/// <summary>
	/// Specifies the order to list the properties in the property grid.
	/// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Interface )]
	public class PropertyOrderAttribute : System.Attribute
	{
		#region Member Definitions
		private string[] propertyOrder;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of PropertyOrderAttribute.
		/// </summary>
		/// <param name="propertyOrder">
		/// Specify the order of how the properties will be displayed in the property grid as an array of strings.
		/// </param>
		public PropertyOrderAttribute(params string[] propertyOrder)
		{
			this.propertyOrder = propertyOrder;
		}
		#endregion


		#region Properties
		///<summary>
		/// Returns the array of strings specified in the constructor.
		///</summary>
		///<value>The property order of the properties.</value>
		public string[] PropertyOrder
		{
			get { return this.propertyOrder; }
		}
		#endregion
	}

		
	

}

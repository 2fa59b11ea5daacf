using System;

namespace Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder
{
	/// <summary>
	/// Specifies which properties to hide from the property grid.
	/// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Interface )]
	public class PropertyHideAttribute : System.Attribute
	{
		#region Member Definitions
		private string[] hiddenProperties;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of PropertyHideAttribute.
		/// </summary>
		/// <param name="properties">
		/// Specify the properties to hide from the property grid as an array of strings.
		/// </param>
		public PropertyHideAttribute(params string[] properties)
		{
			this.hiddenProperties = properties;
		}
		#endregion


		#region Properties
		///<summary>
		/// Returns the array of strings specified in the constructor.
		///</summary>
		///<value>The hidden properties.</value>
		public string[] HiddenProperties
		{
			get { return this.hiddenProperties; }
		}
		#endregion
	}

		
	

}

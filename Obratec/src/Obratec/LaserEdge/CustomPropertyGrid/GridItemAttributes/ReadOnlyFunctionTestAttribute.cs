using System;
using Obratec.Logging;

namespace Obratec.LaserEdge.CustomPropertyGrid.GridItemAttributes
{
	/// <summary>
	/// Tests the return value of a funtion to see if a property should be read-only.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ReadOnlyFunctionTestAttribute : System.Attribute
	{
		#region Member Definitions
		private string functionToCall;
		private object[] functionParameters;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of ReadOnlyFunctionTestAttribute.
		/// </summary>
		/// <param name="functionName">
		/// Specify the funtion to call.
		/// </param>
		public ReadOnlyFunctionTestAttribute(string functionName, params Object[] parameters)
		{
			this.functionToCall = functionName;
			this.functionParameters = parameters;
		}
		#endregion

		#region Properties
		///<summary>
		/// Returns the function specified in the constructor.
		///</summary>
		///<value>The function specified to test for read-only.</value>
		public string FunctionName
		{
			get { return this.functionToCall; }
		}
		public object[] FunctionParameters
		{
			get {return this.functionParameters;}
		}
		#endregion
	}
}

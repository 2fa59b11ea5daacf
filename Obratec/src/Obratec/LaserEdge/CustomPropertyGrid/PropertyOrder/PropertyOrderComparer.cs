/*
 * Orders PropertyDescriptors by the position of their names in PropertyOrder. That property must
 * be set before comparing, because setting it builds the name-to-index lookup.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Obratec.Logging;

namespace Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder
{
	/// <summary>
	/// Summary description for PropertyOrderComparer.
	/// </summary>
	public class PropertyOrderComparer : IComparer
	{
		private string[] propertyOrder;
        private Hashtable lookup;

		public PropertyOrderComparer()
		{}

		public int Compare(object a, object b)
		{
			return Compare((PropertyDescriptor) a, (PropertyDescriptor) b);
		}

		public int Compare(PropertyDescriptor a, PropertyDescriptor b)
		{
			// A name missing from the order unboxes null and throws. Example: with order
			// {"B","A"}, B is 0 and A is 1, so Compare(A, B) is 1.
			Int32 xa = ((Int32)lookup[a.Name]);
			Int32 xb = ((Int32)lookup[b.Name]);

			return xa-xb;
		}

		/// <summary>
		/// Returns an array of strings.
		/// </summary>
		/// <value>Array of strings.</value>
		public string[] PropertyOrder
		{
			get{return propertyOrder;}
			set
			{
				propertyOrder = value;
				lookup = new Hashtable(propertyOrder.Length);
				// If a name appears twice, its later index wins.
				for(int i=0; i < propertyOrder.Length; i++)
					lookup[propertyOrder[i]] = i;
			}
		}
	}
}

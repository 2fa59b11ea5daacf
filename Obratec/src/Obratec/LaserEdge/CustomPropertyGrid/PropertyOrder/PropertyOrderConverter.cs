/*
 * Property grid converter that drops the properties named by a PropertyHideAttribute on the
 * value's class. It then lists the properties named by a PropertyOrderAttribute first, in that
 * order, followed by the rest in their original order. Only attributes declared on the type itself
 * are read, not inherited ones.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms.Design;
using Obratec.Logging;

namespace Obratec.LaserEdge.CustomPropertyGrid.PropertyOrder
{
	/// <summary>
	/// Summary description for PropertyOrderConverter.
	/// </summary>
	public class PropertyOrderConverter : ExpandableObjectConverter
	{
        [NonSerialized()]
        private static Log vtkLog = new Log(MethodBase.GetCurrentMethod().DeclaringType.ToString());
		private PropertyOrderComparer comparer;
		
		public PropertyOrderConverter()
		{
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// One comparer serves this converter instance. Its order is replaced each time a value
			// carries an order attribute.
			if (comparer == null)
				comparer = new PropertyOrderComparer();
			PropertyDescriptorCollection col = TypeDescriptor.GetProperties(value, attributes);
			// check for attribute
			object[] tmp = value.GetType().GetCustomAttributes(typeof(PropertyHideAttribute), false);
			// Only the first hide attribute is used, and a null list hides nothing.
			if (tmp.Length > 0)
			{
				PropertyHideAttribute t = (PropertyHideAttribute)tmp[0];

				ArrayList newCol = new ArrayList();

				foreach (PropertyDescriptor pd in col)
				{
					string name = pd.Name;
					bool found = false;
					if (t.HiddenProperties != null)
					{
						foreach (string str in t.HiddenProperties)
						{
							if (str == name)
							{
								found = true;
								break;
							}
						}
					}
					if (!found) newCol.Add(pd);
				}

				col = new PropertyDescriptorCollection((PropertyDescriptor[])newCol.ToArray(typeof(PropertyDescriptor)));
			}


			tmp = value.GetType().GetCustomAttributes(typeof(PropertyOrderAttribute), false);
			if (tmp.Length > 0)
			{
				PropertyOrderAttribute t = (PropertyOrderAttribute)tmp[0];
				// Only descriptors named in the order are sorted, so the comparer never sees a
				// name it cannot look up.
				comparer.PropertyOrder = t.PropertyOrder;
				// the named properties first, in their order, then the others
				ArrayList newArray = new ArrayList();
				ArrayList others = new ArrayList();
				
				foreach (PropertyDescriptor pd in col) 
				{
					string name = pd.Name;
					bool found = false;

					if (t.PropertyOrder != null)
					{
						foreach(string str in t.PropertyOrder)
						{
							if (str == name)
							{
								found = true;
								break;
							}
						}
					}
	  				if (found) newArray.Add(pd); else others.Add(pd);
				}
				// Example: with order {"Z","A"} and properties A, B, Z, the result is Z, A, then
				// B.
				newArray.Sort(comparer);
				newArray.AddRange(others);

				col = new PropertyDescriptorCollection((PropertyDescriptor[])newArray.ToArray(typeof(PropertyDescriptor)));

			}

			return col;
		}
	}
}

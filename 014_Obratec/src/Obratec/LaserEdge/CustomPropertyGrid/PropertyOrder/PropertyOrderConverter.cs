using System;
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
			if (comparer == null)
				comparer = new PropertyOrderComparer();
			// check for attribute
			object[] tmp = value.GetType().GetCustomAttributes(typeof(PropertyHideAttribute), false);
			if (tmp.Length > 0)
			{
				PropertyHideAttribute t = (PropertyHideAttribute)tmp[0];

				PropertyDescriptorCollection col = TypeDescriptor.GetProperties(value);
				PropertyDescriptor[] newCol = new PropertyDescriptor[col.Count - t.HiddenProperties.Length];

				int i = 0;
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
					if (!found && i < newCol.Length) newCol[i++] = pd;
				}

				return new PropertyDescriptorCollection(newCol);
			}


			tmp = value.GetType().GetCustomAttributes(typeof(PropertyOrderAttribute), false);
			if (tmp.Length > 0)
			{
				PropertyOrderAttribute t = (PropertyOrderAttribute)tmp[0];
				comparer.PropertyOrder = t.PropertyOrder;
				PropertyDescriptorCollection col = TypeDescriptor.GetProperties(value);
				PropertyDescriptor[] newArray = new PropertyDescriptor[col.Count];
				comparer.PropertyOrder = t.PropertyOrder;
				int i = 0;
				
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
	  				if (!found && i < newArray.Length) newArray[i++] = pd;
				}

				return new PropertyDescriptorCollection(newArray);

			}

			return TypeDescriptor.GetProperties(value, attributes);
		}
	}
}

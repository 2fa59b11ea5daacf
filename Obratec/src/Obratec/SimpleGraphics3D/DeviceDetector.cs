using System;
using System.Collections;
using System.Text;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Diagnostics;

namespace Obratec.SimpleGraphics3D
{
	/// <summary>
	/// Summary description for DeviceDetector.
	/// </summary>
	public class DeviceDetector
	{
		public DeviceDetector()
		{
		}
		#region Graphics Card routines

		/// <summary>
		/// The graphics adapters of the machine.
		/// </summary>
		public static AdapterListCollection GetAdapters()
		{
			return Manager.Adapters;
		}

		/// <summary>
		/// The capabilities of a device type on the adapter with that ordinal number.
		/// </summary>
		public static string GetCapbilities(int ordnumber, DeviceType type)
		{
			return Manager.GetDeviceCaps(ordnumber, type).ToString();
		}

		/// <summary>
		/// Method used to gather the directx diagnositic information.
		/// </summary>
		/// <returns>array consisting of name and diag information</returns>
		public static string[] Diagnose()
		{
			ArrayList info = new ArrayList();
			foreach (Container container in new Container(false).Children)
			{
				info.Add(container.Name);
				info.Add(GetDiagnoseData(container.Name, container));
			}
			return (string[])info.ToArray(typeof(string));
		}

		/// <summary>
		/// The diagnostic information of the named container; whql selects whether WHQL driver
		/// data is gathered, which can be slow.
		/// </summary>
		public static string DiagnoseContainer(string name, bool whql)
		{
			foreach (Container container in new Container(whql).Children)
			{
				if (container.Name == name)
					return GetDiagnoseData(name, container);
			}
			return "";
		}

		/// <summary>
		/// One "parent.property: value" line per property of root and of its containers.
		/// </summary>
		private static string GetDiagnoseData(string parent, Container root)
		{
			StringBuilder text = new StringBuilder();
			foreach (DictionaryEntry property in root.Properties)
				text.AppendFormat("{0}.{1}: {2}{3}", parent, property.Key, property.Value, Environment.NewLine);
			foreach (Container container in root.Children)
				text.Append(GetDiagnoseData(parent + "." + container.Name, container));
			return text.ToString();
		}

		#endregion
	}
}

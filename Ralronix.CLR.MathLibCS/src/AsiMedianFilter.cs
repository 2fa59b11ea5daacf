using System;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// Order statistics of a set of values.
	/// </summary>
	public class AsiMedianFilter
	{
		/// <summary>
		/// The median of the values. For an even count it is the mean of the two middle values.
		/// index receives the position in values of the (lower) middle value.
		/// </summary>
		public double SingleValue(double[] values, ref int index)
		{
			int[] order = SortedOrder(values);
			int n = values.Length;
			int mid = (n - 1) / 2;
			index = order[mid];
			if (n % 2 == 1)
			{
				return values[order[mid]];
			}
			return (values[order[mid]] + values[order[mid + 1]]) / 2;
		}

		/// <summary>
		/// The statistics of the central percent (0 to 100) of the sorted values. For example
		/// 50 gives the values between the lower and upper quartiles.
		/// </summary>
		public AsiStat Quartile(double[] values, double percent)
		{
			int[] order = SortedOrder(values);
			int n = values.Length;
			int nDrop = (int)Math.Floor(n * (100.0 - percent) / 200.0);
			AsiStat stat = new AsiStat();
			for (int i = nDrop; i < n - nDrop; i++)
			{
				stat.AddValue(values[order[i]]);
			}
			return stat;
		}

		private static int[] SortedOrder(double[] values)
		{
			double[] keys = (double[])values.Clone();
			int[] order = new int[values.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Sort(keys, order);
			return order;
		}
	}
}

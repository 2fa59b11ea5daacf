using System;
using System.Collections;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// Summary description for AsiStat.
	/// </summary>
	[Serializable]
	public class AsiStat  
	{
		#region members

		// private members
		protected double _sum;
		/// <summary>
		/// The sum and the sum of squares let the count, mean and variance be updated in constant
		/// time without keeping the values.
		/// </summary>
		protected double _ssq;
		protected int _nCount;

		// statistical data members
		protected double _min;
		protected double _max;
		#endregion
		
		#region Accessors

		public void Set(double sum, double ssq, int count)
		{
			_sum = sum;
			_ssq = ssq;
			_nCount = count;
		}
		
		public void Set(double sum, double ssq, int count, double max, double min)
		{
			_sum = sum;
			_ssq = ssq;
			_nCount = count;
			_max = max;
			_min = min;
	    }
		#endregion
		
		#region public functions
		
        /// <summary>
        /// Adds a value to the set of stats and updates the running statistics
        /// </summary>
        /// <param name="d"></param>
		virtual public void AddValue(double d)
		{
			_sum += d;
			_ssq += d * d;
			_nCount++;

			// The first value sets both min and max. RemoveValue never updates them, so they may
			// describe values that have since been removed.
			if (_nCount == 1)
			{
				// first time?
				_min = d;
				_max = d;
			}
			else
			{
				if (d < _min)
				{
					_min = d;
				}

				if (d > _max)
				{
					_max = d;
				}
			}
		}
	
		/// <summary>
		/// Count of values in the stat
		/// </summary>
		public int Count
		{
			get { return _nCount; }
		}

		/// <summary>
		/// decimate the stat. This will reduce the statistical significance of
		/// the stat. The sum, the ssq and the count are scaled down by the
		/// effective decimation factor.
		/// </summary>
		/// <param name="factor">
		/// Decimeation factor ( >= 1.0 )
		/// </param>
		public void Decimate(double factor)
		{
			if (factor != 0 && _nCount > 0)
			{
				// The count divided by the factor is truncated, so the effective factor is at
				// least the requested one. For example, 10 values with factor 3 give 10/3 → 3, a
				// factor of about 3.33, and a count of 3. A factor larger than the count divides
				// by zero and gives an infinite newFactor, so nothing changes.
				double newFactor = (double)_nCount / (int)(_nCount/factor);
				if (newFactor < _nCount)
				{
					_sum /= newFactor;
					_ssq /= newFactor;
					_nCount = (int)(_nCount/newFactor);
				}
			}
		}

		/// <summary>
		/// Mean of the stat
		/// </summary>
		public double Mean
		{
			get
			{
				double retVal = 0;
				if (_nCount >= 1)
				{
					retVal = _sum / (double) _nCount;
				}
				return retVal;
			}
		}
		
		/// <summary>
		/// Root mean square deviation of the values from the mean
		/// </summary>
		public double RMS
		{
			get
			{
				double retVal = 0;
				if (_nCount >= 1)
				{
					retVal = Math.Sqrt(this.SSD / _nCount);
				}
				return retVal;
			}
		}

		/// <summary>
		/// Standard deviation of the stat
		/// </summary>
		public double StandardDeviation
		{
			get
			{
				double retVal = 0;
				if (_nCount >= 2)
				{
					retVal = Math.Sqrt(this.SSD / (_nCount - 1));
				}
				return retVal;
			}
		}
		
		/// <summary>
		/// Sum of the squared differences from the mean
		/// </summary>
		private double SSD
		{
			get
			{
				double ssd = 0;
				if (_nCount >= 1)
				{
					// The formula ssq − sum²/n loses precision when the mean is large compared
					// with the spread.
					ssd = _ssq - (_sum * _sum / _nCount);

					// Due to floating point math errors, occasionally the computation
					// yields a small negative number.  Never call a sqrt function
					// with a negative number!!
					if (ssd < 0.0)
					{
						ssd *= -1.0;  
					}
				}
				return ssd;
			}
		}

		/// <summary>
		/// Variance of the stat
		/// </summary>
		public  double Variance
		{
			get
			{
				double retVal = 0;
				if (_nCount >= 2)
				{
					retVal = this.SSD / (_nCount - 1);
				}
				return retVal;
			}
		}
		
		virtual public void RemoveValue(double r) 
		{
			if (_nCount > 0)
			{
				_sum -= r;
				_ssq -= r * r; 
				_nCount--;
			}
		}
		
		virtual public void Reset() 
		{ 
			_sum = 0.0;
			_ssq = 0.0;
			_nCount = 0;
			
			_min = 0.0;
			_max = 0.0;
		}
		#endregion

		public double Sum
		{
			get { return _sum; }
		}

		public double SSQ
		{
			get { return _ssq; }
		}
		
		public double Min
		{
			get { return _min; }
		}
		
		public double Max
		{
			get { return _max; }
		}

		public override string ToString()
		{
			return string.Format("AsiStat: sum={0}, ssq={1}, cnt={2}", _sum, _ssq, _nCount);
		}

		#region static operators

		public static AsiStat operator +(AsiStat s1, AsiStat s2)
		{
			AsiStat newStat = new AsiStat();
			double newMax = s1.Max;
			double newMin = s1.Min;
			// Min and max are merged only from stats that have values, so an empty operand's zero
			// min and max are not included.
			if (s1.Count > 0 && s2.Count > 0)
			{
				newMax = Math.Max(s1.Max, s2.Max);
				newMin = Math.Min(s1.Min, s2.Min);
			}
			else if (s2.Count > 0)
			{
				newMax = s2.Max;
				newMin = s2.Min;
			}
			newStat.Set(s1.Sum + s2.Sum, s1.SSQ+s2.SSQ, s1.Count+s2.Count, newMax, newMin);
			return newStat;
		}

		#endregion
	}


	/// <summary>
	/// Summary description for AsiMedianStat.
	/// </summary>
	[Serializable]
	public class AsiMedianStat : AsiStat
	{
		private ArrayList _array = new ArrayList();
		
		#region constructors and destructor

		public AsiMedianStat() { }

		/// <summary>
		/// adds the value to the set of stats and updates the running statistics.
		/// </summary>
		/// <param name="d"></param>
		override public void AddValue(double d)
		{
			_array.Add(d);
			base.AddValue (d);
		}

		override public void Reset() 
		{
			base.Reset();
			_array.Clear();
		}

		public double Median(ref int index)
		{
			double retVal = 0;
			index = 0;

			if (_array.Count > 0)
			{
				double[] buf = new double[_array.Count];
				//	copy array into array of doubles
				for (int i = 0; i < _array.Count; i++)
				{
					buf[i] = (double)_array[i];
				}

				AsiMedianFilter med = new AsiMedianFilter();
				retVal = med.SingleValue(buf, ref index);
			}

			return retVal;
		}

		public AsiStat Quartile(double percent)
		{
			AsiStat retStat = new AsiStat();
				
			if (_array.Count > 0)
			{
				double[] buf = new double[_array.Count];
				//	copy array into array of doubles
				for (int i = 0; i < _array.Count; i++)
				{
					buf[i] = (double)_array[i];
				}

				AsiMedianFilter med = new AsiMedianFilter();
				retStat = med.Quartile(buf, percent);
			}

			return retStat;
		}

		public double U_N(int n)
		{
			if (this.Count == 0)
			{
				return double.NaN;
			}

			double avg = this.Mean;
			//
			// create array of deviations from the mean
			//	
			double[] arrAvgDev = new double[_array.Count];
			int nCnt;
			for (nCnt = 0; nCnt < _array.Count; nCnt++)
			{
				arrAvgDev[nCnt] = Math.Abs((double)_array[nCnt] - avg);
			}

			//
			// then sort the array of deviations
			//	
			Array.Sort(arrAvgDev);

			//
			// then compute the index into the defined percent array and the tolerance array
			//
			double percent = (double)n/100.0;

			// compute index into array
			int index = (int)(arrAvgDev.Length * percent) - 1;

			// bounds check
			if (index >= arrAvgDev.Length)
			{
				index = arrAvgDev.Length - 1;
			}
			if (index < 0)
			{
				index = 0;
			}

			//
			// then return the interpolated value
			//
			return arrAvgDev[index];
		}
		
		public override void RemoveValue(double r)
		{
			bool foundIt = false;
			int index;
			
			for (index = 0;  !foundIt && index < _array.Count ; index++)
			{
				// Values are matched by exact equality, and only the first occurrence is removed.
				// The loop increments past the match, so the match sits at index - 1.
				if ((double)_array[index] == r) foundIt = true;
			}
			
			if (foundIt)			
			{			
				_array.RemoveAt(index - 1);
				
				base.RemoveValue(r);
			}
		}

		public double GetValueAtIndex(int index)
		{
			double retVal = 0;
			if (index >= 0 && index < _array.Count)
			{
				retVal = (double)_array[index];
			}
			return retVal;
		}
		#endregion
		
		#region stat operators

		public static AsiMedianStat operator +(AsiMedianStat ms1, AsiMedianStat ms2)
		{
			AsiMedianStat newStat = new AsiMedianStat();

			// copy ms1 array
			int i;
			for (i = 0;  i < ms1.Count; i++)
			{
				newStat._array.Add(ms1._array[i]);
			}

			// copy ms2 array
			for (i = 0; i < ms2.Count; i++)
			{
				newStat._array.Add(ms2._array[i]);
			}

			// update
			newStat.Set(ms1.Sum + ms2.Sum, ms1.SSQ + ms2.SSQ, ms1.Count + ms2.Count,
				(ms2.Count == 0 || (ms1.Count > 0 && ms1.Max > ms2.Max) ? ms1.Max : ms2.Max),
				(ms2.Count == 0 || (ms1.Count > 0 && ms1.Min < ms2.Min) ? ms1.Min : ms2.Min));

			return newStat;
		}

		#endregion
	}


	/// <summary>
	/// Summary description for AsiWindowStat.
	/// </summary>
	[Serializable]
	public class AsiWindowStat : AsiStat
	{

		#region constructors and destructor

		public AsiWindowStat(int nWindowSize)
		{
			WindowSize = nWindowSize;			
		}
		#endregion


		#region AsiStat overrides

		private int _nIndex;
		private double [] _arrVals = new double [1];

		/// <summary>
		/// adds the value to the set of stats and updates the running statistics.
		/// </summary>
		/// <param name="d"></param>
		override public  void AddValue(double d)
		{
			lock(this)
			{
				if (_nCount < WindowSize)
				{
					base.AddValue(d);
					// this is where the value goes.
					_arrVals[_nIndex] = d;
				}
				else if (_nCount == WindowSize)
				{
	            
					// subtract the one being replaced
					double dropped = _arrVals[_nIndex];
					_sum -= dropped;
					_ssq -= dropped*dropped;
					
					// add the one being added
					_arrVals[_nIndex] = d;
					_sum += d;
					_ssq += d*d;
					
					// if the one we are throwing away is my min or max, then recalc
					// or if the new one is outside the current range, recalc
					if (dropped == _min || dropped == _max || d > _max || d < _max)
					{
						RecalcMinMax();
					}
				}
				// now increment the insert index
				_nIndex = (++_nIndex) % _arrVals.Length;
			}
		}

		override public void Reset() 
		{
			base.Reset();
			// base.Reset clears the counters but keeps _arrVals, so stale values stay in the slots
			// until they are overwritten. RecalcMinMax still reads all of them.
			_nIndex = 0;
		}

		private void RecalcMinMax()
		{
			// the first one is at zero so that's the default
			_min = _max = _arrVals[0];
			// This scans every slot, including those not yet filled, so it is only meaningful once
			// the window is full.
			for (int i = 1; i < _arrVals.Length; i++)
			{
				this._min = Math.Min(this._min, _arrVals[i]);
				this._max = Math.Max(this._max, _arrVals[i]);
			}
		}

		#endregion
	
		#region adds

		/// <summary>
		/// This is the window size. Setting this property resets the statistic. There
		/// is no way to change the window size without resetting the values.
		/// </summary>
		public int WindowSize
		{
			get 
			{
				// we don't keep this value. Window size is the size of our array...
				return _arrVals.Length; 
			}
			set
			{
				lock(this)
				{
					if (value < 1)
					{
						throw new Exception("Window size must be greater than or equal to 1");
					}
					// if they're setting it to the same value, abort.
					else if (value == _arrVals.Length)
					{
						return;
					}
					// _min and _max are not cleared here. They are reset by the next first
					// AddValue, because the count becomes 1 again.
					_sum = _ssq = 0;
					_nCount = _nIndex = 0;
					_arrVals = new double [value];
				}
			}
		}

		#endregion
	}
}

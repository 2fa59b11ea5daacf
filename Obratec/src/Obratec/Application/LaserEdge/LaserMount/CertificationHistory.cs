using System;
using System.Collections;

namespace Obratec.Application.LaserEdge.LaserMount
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Class that represents a collection of certification information for
	/// a laser.
	/// </summary>
	//---------------------------------------------------------------------
	[Serializable]
	public class CertificationHistory : DictionaryBase
	{
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the certification information that is stored in this 
		/// collection.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual CertificationInfo this[DateTime date]
		{
			get
			{
				// Returns null when no record exists for the date.
				return ((CertificationInfo) Dictionary[date]);
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Removes the certification information with the specified date from
		/// this collection.
		/// </summary>
		/// <param name="date">certification date</param>
		//---------------------------------------------------------------------
		public virtual void Remove(DateTime date)
		{
			this.Dictionary.Remove(date);
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Returns a bool that indicates if the specifed certification
		/// information is in this collection
		/// </summary>
		/// <param name="date">certification date</param>
		/// <returns>true or false</returns>
		//---------------------------------------------------------------------
		public virtual bool Contains(DateTime date) 
		{
			return this.Dictionary.Contains(date);
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Gets a collection that contains the values of this collection.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual ICollection Values
		{
			get
			{
				return this.Dictionary.Values;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets a collection that contains the keys of this collection
		/// </summary>
		//---------------------------------------------------------------------
		public virtual ICollection Keys
		{
			get
			{
				return this.Dictionary.Keys;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Adds the specified certification information
		/// </summary>
		/// <param name="info">certification information</param>
		//---------------------------------------------------------------------
		public virtual void Add(CertificationInfo info)
		{
			// A record whose date is already present is dropped silently and the first one is
			// kept.
			if (!this.Contains(info.CertificationDate))
			{
				this.Dictionary.Add(info.CertificationDate, info);
			}
		}
	}

}

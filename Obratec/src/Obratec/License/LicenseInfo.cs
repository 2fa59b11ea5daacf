/*
 * Serializable record of one licence package: id, count, status, expiry, floating flag and source.
 * The constructor sets every field, and each field can be changed later through its property.
 * Source defaults to an empty string, but the constructor replaces it with whatever value it is
 * given.
 */
using System;

namespace Obratec.License
{
	/// <summary>
	/// Collects information about a specific package.
	/// </summary>
	[Serializable()]
	public class LicenseInfo
	{
		private Int16 id;
		private Int16 count;
		private LicenseStatus status;
		
		private DateTime expire;
		private bool floating;
		private string source = "";

		public LicenseInfo(Int16 id, Int16 count, LicenseStatus status, DateTime expire, bool floating, string source)
		{
			this.id = id;
			this.count = count;
			this.status = status;
			this.expire = expire;
			this.floating = floating;
			this.source = source;
		}


		#region Properties
		public Int16 Id 
		{		
			get {return id;}		
			set {id = value;}		
		}
		public Int16 Count  
		{		
			get {return count;}		
			set {count = value;}		
		}
		public LicenseStatus Status  
		{		
			get {return status;}		
			set {status = value;}		
		}
		public DateTime Expire  
		{		
			get {return expire;}		
			set {expire = value;}		
		}

		public bool Floating 
		{		
			get {return floating;}		
			set {floating = value;}		
		}
		public string Source  
		{	
			get{return source;}      
			set {source = value;}		
		}
		#endregion

	} 
}

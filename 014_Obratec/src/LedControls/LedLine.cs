using System;
using LedConnections;
using Obratec.DataBinding;

using System.Threading;
namespace LedControls
{
	/// <summary>
	/// Configuration for each individual line on a LED Display
	/// </summary>
	public class LedLine : BindingList 
	{
		/// <summary>
		/// Ctor for the LedLine
		/// </summary>
		/// <param Name="index"></param>
		/// <param Name="size"></param>
		internal LedLine( int index, int size )
		{
		}
		#region FIELDS
		/// <summary>
		/// Font to show your data...
		/// </summary>
		private LedFont myFont;
		/// <summary>
		/// Size of the line
		/// </summary>
		private int mySize;
		/// <summary>
		/// myIndex and myLineNumber are separate fields, so a line's position in the collection and
		/// the display line it drives can differ.
		/// </summary>
		private bool myVisible;
		private int myIndex;
		private bool myAvailable;
		private int myLineNumber;
		private int myPosition;
		private LedColor myColor;
		/// <summary>
		/// To avoids mismatch while working with memories of same objects
		/// </summary>
		protected Mutex _syncMutex; // void reading/writing the same memory from different threads
		#endregion
		#region PROPERTIES

		/// <summary>
		/// Is the line available for writing or being used by another process??
		/// </summary>
		public bool Available
		{
			get{ return true; }
			set{ }
		}

		public bool Visible 
		{
			get{ return true; }
			set{ }
		}

		public LedFont Font 
		{
			get{ return null; }
			set{ }
		}
		public int Size 
		{
			get{ return 0; }
			set{  }
		}
		public void Release()
		{
		}
		/// <summary>
		/// Index has no setter, so only code inside LedLine can change it.
		/// </summary>
		public int Index 
		{
			get{ return 0; }
		}
		/// <summary>
		/// The Led display line being affected
		/// </summary>
		public int LineNumber 
		{
			get{ return 0; }
			set{ }
		}
		/// <summary>
		/// Character place on the sign where the line starts
		/// </summary>
		public int Position 
		{
			get{ return myPosition; }
			set
			{
				myPosition = value;
				NotifyPropertyChanged("Position");
			}
		}
		/// <summary>
		/// Colour of the line
		/// </summary>
		public LedColor Color 
		{
			get{ return myColor; }
			set
			{
				myColor = value;
				NotifyPropertyChanged("Color");
			}
		}
		#endregion
		#region METHODS
		/// <summary>
		/// By the IList contract, Add returns the position of the new item, or -1 if the item was
		/// not added.
		/// </summary>
		public override int Add( object item )
		{
			return 0;
		}
		/// <summary>
		/// Insert, RemoveAt, Remove and Clear are all overridden, so every change to the collection
		/// goes through this class.
		/// </summary>
		public override void Insert(int index, object item)
		{
		}
		/// <summary>
		/// To remove a specific line
		/// </summary>
		/// <param Name="index"></param>
		public override void RemoveAt(int index)
		{
		}
		/// <summary>
		/// To remove an item
		/// </summary>
		/// <param Name="value"></param>
		public override void Remove(object value)
		{		
		}
		/// <summary>
		/// Clears a line
		/// </summary>
		public override void Clear()
		{
		}
		/// <summary>
		/// SubItem_Changed is the override through which changes to items held in this line reach
		/// the line.
		/// </summary>
		protected override void SubItem_Changed( IBindingSource sender, string path, System.EventArgs arguments )
		{
				
		}
		#endregion
	}
}

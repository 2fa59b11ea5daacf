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
			myIndex = index;
			myLineNumber = index;
			mySize = size;
			myFont = new LedFont();
			myVisible = true;
			myAvailable = true;
			_syncMutex = new Mutex();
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
			get{ return myAvailable; }
			set
			{
				myAvailable = value;
				NotifyPropertyChanged("Available");
			}
		}

		public bool Visible 
		{
			get{ return myVisible; }
			set
			{
				myVisible = value;
				NotifyPropertyChanged("Visible");
			}
		}

		public LedFont Font 
		{
			get{ return myFont; }
			set
			{
				myFont = value;
				NotifyPropertyChanged("Font");
			}
		}
		/// <summary>
		/// Character places of the line; its fields together fit in it.
		/// </summary>
		public int Size 
		{
			get{ return mySize; }
			set
			{
				mySize = value;
				NotifyPropertyChanged("Size");
			}
		}
		/// <summary>
		/// Frees the line for the next user.
		/// </summary>
		public void Release()
		{
			Available = true;
		}
		/// <summary>
		/// Index has no setter, so only code inside LedLine can change it.
		/// </summary>
		public int Index 
		{
			get{ return myIndex; }
		}
		/// <summary>
		/// The Led display line being affected
		/// </summary>
		public int LineNumber 
		{
			get{ return myLineNumber; }
			set
			{
				myLineNumber = value;
				NotifyPropertyChanged("LineNumber");
			}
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
		/// not added: only fields are added, and only while they fit in the line's Size.
		/// </summary>
		public override int Add( object item )
		{
			_syncMutex.WaitOne();
			try
			{
				if (!Fits(item))
					return -1;
				return base.Add(item);
			}
			finally
			{
				_syncMutex.ReleaseMutex();
			}
		}
		/// <summary>
		/// Insert, RemoveAt, Remove and Clear are all overridden, so every change to the collection
		/// goes through this class.
		/// </summary>
		public override void Insert(int index, object item)
		{
			_syncMutex.WaitOne();
			try
			{
				if (!Fits(item))
					throw new ArgumentException("The field does not fit in line " + myIndex, "item");
				base.Insert(index, item);
			}
			finally
			{
				_syncMutex.ReleaseMutex();
			}
		}
		/// <summary>
		/// Whether the item is a field that fits beside the fields the line holds.
		/// </summary>
		private bool Fits(object item)
		{
			LedField field = item as LedField;
			if (field == null)
				return false;
			int used = field.Size;
			foreach (LedField held in this)
				used += held.Size;
			return used <= mySize;
		}
		/// <summary>
		/// To remove a specific line
		/// </summary>
		/// <param Name="index"></param>
		public override void RemoveAt(int index)
		{
			_syncMutex.WaitOne();
			try
			{
				base.RemoveAt(index);
			}
			finally
			{
				_syncMutex.ReleaseMutex();
			}
		}
		/// <summary>
		/// To remove an item
		/// </summary>
		/// <param Name="value"></param>
		public override void Remove(object value)
		{		
			int index = IndexOf(value);
			if (index >= 0)
				RemoveAt(index);
		}
		/// <summary>
		/// Clears a line
		/// </summary>
		public override void Clear()
		{
			_syncMutex.WaitOne();
			try
			{
				base.Clear();
			}
			finally
			{
				_syncMutex.ReleaseMutex();
			}
		}
		/// <summary>
		/// SubItem_Changed is the override through which changes to items held in this line reach
		/// the line: a change of a field is raised as a change of the line, with the field's path.
		/// The list itself is unchanged, so ListChanged is not raised.
		/// </summary>
		protected override void SubItem_Changed( IBindingSource sender, string path, System.EventArgs arguments )
		{
			NotifySubscribers(path, arguments);
		}
		#endregion
	}
}

/*
 * A bindable IList backed by an ArrayList and built on BindingSource. Every change to its contents
 * attaches or detaches PropertyChanged on items that are IBindingSource, then raises ListChanged.
 * An item's own change is raised again as ListChanged, with the list as sender and the item's path
 * unchanged. Each handler is called separately, and one that throws goes to OnHandlerException
 * while the rest still run.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Obratec.DataBinding
{
	/// <summary>
	/// A bindable list: raises ListChanged when items are added or removed and when an attached
	/// item raises PropertyChanged.
	/// </summary>
	[Serializable]
	public class BindingList : BindingSource, IBindingList
	{
		private ArrayList _innerList = new ArrayList();
		/// <summary>
		/// ListChanged subscribers and Subject are not serialized, so a deserialized list starts
		/// with neither; the items themselves are serialized with _innerList.
		/// </summary>
		[NonSerialized]
		private ChangedEventHandler _listChanged;
		[NonSerialized]
		private object _subject;

		public BindingList()
		{
		}

		public event ChangedEventHandler ListChanged
		{
			add { _listChanged += value; }
			remove { _listChanged -= value; }
		}

		/// <summary>
		/// The object this list belongs to.
		/// </summary>
		[Browsable(false)]
		public object Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}

		protected ArrayList InnerList
		{
			get { return _innerList; }
		}

		#region Change notification
		/// <summary>
		/// Add, AddRange, Insert, RemoveAt, Clear and the indexer setter all notify through this
		/// overload with an empty path, so an override here sees every structural change.
		/// </summary>
		protected virtual void RaiseListChangedEvent(EventArgs arguments)
		{
			RaiseListChangedEvent("", arguments);
		}

		private void RaiseListChangedEvent(string propertyPath, EventArgs arguments)
		{
			// The delegate is copied first so that handlers added or removed during the loop do
			// not affect this round.
			ChangedEventHandler handlers = _listChanged;
			if (handlers == null)
				return;
			foreach (ChangedEventHandler handler in handlers.GetInvocationList())
			{
				try
				{
					handler(this, propertyPath, arguments);
				}
				catch (Exception exception)
				{
					OnHandlerException(handler, exception);
				}
			}
		}

		/// <summary>
		/// Listens to the item's changes.
		/// </summary>
		protected virtual void AttachChildItem(object item)
		{
			// Items that are not IBindingSource are stored but not listened to.
			IBindingSource source = item as IBindingSource;
			if (source != null)
				source.PropertyChanged += new ChangedEventHandler(SubItem_Changed);
		}

		protected virtual void DetachChildItem(object item)
		{
			IBindingSource source = item as IBindingSource;
			// A new delegate detaches the earlier one because delegates with the same target and
			// method compare equal. An item stored twice is attached twice, so each of its changes
			// is raised twice until both copies are removed.
			if (source != null)
				source.PropertyChanged -= new ChangedEventHandler(SubItem_Changed);
		}

		/// <summary>
		/// An item changed: raised as ListChanged with the item's path.
		/// </summary>
		protected virtual void SubItem_Changed(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			RaiseListChangedEvent(propertyPath, arguments);
		}
		#endregion

		#region IList
		public virtual int Add(object item)
		{
			int index = _innerList.Add(item);
			AttachChildItem(item);
			RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.ItemAdded));
			return index;
		}

		public virtual void AddRange(ICollection items)
		{
			// One ItemAdded is raised for the whole batch, even when items is empty.
			foreach (object item in items)
			{
				_innerList.Add(item);
				AttachChildItem(item);
			}
			RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.ItemAdded));
		}

		public virtual void Insert(int index, object item)
		{
			_innerList.Insert(index, item);
			AttachChildItem(item);
			RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.ItemAdded));
		}

		public virtual void Remove(object item)
		{
			// Only the first occurrence is removed; an item not in the list raises nothing.
			int index = _innerList.IndexOf(item);
			if (index >= 0)
				RemoveAt(index);
		}

		public virtual void RemoveAt(int index)
		{
			// The item is read before removal so that it can be detached; a bad index throws from
			// ArrayList before anything changes.
			object item = _innerList[index];
			_innerList.RemoveAt(index);
			DetachChildItem(item);
			RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.ItemRemoved));
		}

		public virtual void Clear()
		{
			// Clear reports SortableListChanged, not ItemRemoved.
			foreach (object item in _innerList)
				DetachChildItem(item);
			_innerList.Clear();
			RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.SortableListChanged));
		}

		public bool Contains(object item)
		{
			return _innerList.Contains(item);
		}

		public int IndexOf(object item)
		{
			return _innerList.IndexOf(item);
		}

		public object this[int index]
		{
			get { return _innerList[index]; }
			set
			{
				// The old item is detached before it is overwritten, so its later changes no
				// longer reach this list.
				DetachChildItem(_innerList[index]);
				_innerList[index] = value;
				AttachChildItem(value);
				RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.SortableListChanged));
			}
		}

		[Browsable(false)]
		public virtual int Count
		{
			get { return _innerList.Count; }
		}

		[Browsable(false)]
		public virtual bool IsFixedSize
		{
			get { return false; }
		}

		[Browsable(false)]
		public virtual bool IsReadOnly
		{
			get { return false; }
		}

		[Browsable(false)]
		public virtual bool IsSynchronized
		{
			get { return false; }
		}

		[Browsable(false)]
		public virtual object SyncRoot
		{
			get { return _innerList.SyncRoot; }
		}

		public void CopyTo(Array array, int index)
		{
			_innerList.CopyTo(array, index);
		}

		/// <summary>
		/// This is the ArrayList's own enumerator, so changing the list while enumerating makes the
		/// next MoveNext throw.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}
		#endregion
	}
}

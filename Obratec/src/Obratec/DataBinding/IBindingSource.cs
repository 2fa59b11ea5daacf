using System;
using System.Collections;

namespace Obratec.DataBinding
{
	/// <summary>
	/// Type of every PropertyChanged and ListChanged event: who changed, the dotted path of what
	/// changed below it, and the event's arguments.
	/// </summary>
	public delegate void ChangedEventHandler(IBindingSource sender, string propertyPath, EventArgs arguments);

	/// <summary>
	/// An object whose properties can be read and written by dotted path and which reports their
	/// changes.
	/// </summary>
	public interface IBindingSource
	{
		event ChangedEventHandler PropertyChanged;
		object this[string propertyPath]{get;set;}
		object this[string propertyPath, object[] index]{get;set;}
	}

	/// <summary>
	/// A binding source that is also a list and reports changes of its items.
	/// </summary>
	public interface IBindingList : IBindingSource, IList
	{
		event ChangedEventHandler ListChanged;
	}

	/// <summary>
	/// One bound member: a property or field of an object, with the index parameters it is read
	/// with.
	/// </summary>
	public interface IBindingMember
	{
		object Value{get;set;}
		bool CanRead{get;}
		bool CanWrite{get;}
		object[] IndexParameters{get;set;}
		System.Reflection.ParameterInfo[] IndexParameterInfo{get;}
	}

	/// <summary>
	/// How a list changed.
	/// </summary>
	public enum BindingListChangedType
	{
		SortableListChanged,
		ItemAdded,
		ItemRemoved
	}

	/// <summary>
	/// Arguments of a ListChanged event.
	/// </summary>
	public class BindingListChangedEventArgs : EventArgs
	{
		private BindingListChangedType _changedType;

		public BindingListChangedEventArgs(BindingListChangedType changedType)
		{
			_changedType = changedType;
		}

		public BindingListChangedType ChangedType
		{
			get { return _changedType; }
		}
	}

	/// <summary>
	/// The change events of a bound member.
	/// </summary>
	public class BindingEventSet
	{
		public event ChangedEventHandler PropertyChanged;
	}

	/// <summary>
	/// Hands a change handler to an event. The handler itself is returned, so a handler detached
	/// with a fresh shim or a plain delegate is the one that was attached.
	/// </summary>
	public sealed class ChangedEventHandlerShim
	{
		private ChangedEventHandlerShim()
		{
		}

		public static ChangedEventHandler Create(ChangedEventHandler handler)
		{
			return handler;
		}
	}

	/// <summary>
	/// Same as ChangedEventHandlerShim, for plain EventHandler events.
	/// </summary>
	public sealed class EventHandlerShim
	{
		private EventHandlerShim()
		{
		}

		public static EventHandler Create(EventHandler handler)
		{
			return handler;
		}
	}

	/// <summary>
	/// Enumerates a list over and over: after the last item it starts again at the first. An
	/// empty list has no current item.
	/// </summary>
	public class CircularEnumerator : IEnumerator
	{
		private IList _list;
		private int _index = -1;

		public CircularEnumerator(IList list)
		{
			_list = list;
		}

		public object Current
		{
			get
			{
				if (_index < 0 || _index >= _list.Count)
					throw new InvalidOperationException();
				return _list[_index];
			}
		}

		public bool MoveNext()
		{
			if (_list.Count == 0)
				return false;
			_index = (_index + 1) % _list.Count;
			return true;
		}

		public void Reset()
		{
			_index = -1;
		}
	}
}

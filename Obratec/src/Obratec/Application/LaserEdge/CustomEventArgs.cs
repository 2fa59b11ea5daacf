/*
 * Carries a changed property's name, its old and new values, and the kind of list change.
 */
using System;

using LedSinks;
using System.Runtime.Remoting.Channels;

namespace Obratec.Application.LaserEdge
{
	public class CustomEventArgs:EventArgs
	{
		public object NewValue;
		public object OldValue;
		public string PropertyName;
		public ListChangedType List_ChangedType;
	}
}

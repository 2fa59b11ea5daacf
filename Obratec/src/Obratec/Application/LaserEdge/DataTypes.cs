/*
 * Kinds of list change, and serializable length units; ScalingBindingSync converts Units values to
 * and from feet.
 */
using System;

namespace Obratec.Application.LaserEdge
{
	public enum ListChangedType
	{
		ItemAdded,
		ItemDeleted,
		Reset

	}

	[Serializable]
	public enum Units
	{
		Meters,
		Centimeters,
		Millimeters,
		Yards,
		Feet,
		Inches
	}
}

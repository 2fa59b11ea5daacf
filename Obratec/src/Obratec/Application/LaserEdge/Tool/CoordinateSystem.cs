/*
 * A serializable choice between a left-handed and a right-handed coordinate system.
 */
using System;
using Obratec.CoreLaser;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.LaserEdge.CustomPropertyGrid;
using Obratec.Resources;
using Obratec.Repository.XmlRepository;

namespace Obratec.Application.LaserEdge.Tool
{
	[Serializable]
	public enum CoordinateSystem
	{
		LeftHanded,RightHanded
	}
}

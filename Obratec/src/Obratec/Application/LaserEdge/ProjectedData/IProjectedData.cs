/*
 * A bindable 3D display list of projected data that reports its length units.
 */
using System.Collections;
using Obratec.Coordinates;
using Obratec.DataBinding;

namespace Obratec.Application.LaserEdge.ProjectedData
{
	public interface IProjectedData : ICollection, IList, IDisplayList3D, IBindingList
	{
		Units Units {get;}
	}
}

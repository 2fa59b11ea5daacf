/*
 * Two interfaces for objects with a settable read-only flag and a settable visibility flag.
 */
namespace Obratec.LaserEdge.CustomPropertyGrid.Interfaces
{
	public interface IReadOnlyObject
	{
		bool ReadOnlyObject
		{	
			get;
			set;
		}
	}
}

namespace Obratec.LaserEdge.CustomPropertyGrid.Interfaces
{
	public interface IVisibleObject
	{
		bool VisibleObject
		{	
			get;
			set;
		}
	}
}

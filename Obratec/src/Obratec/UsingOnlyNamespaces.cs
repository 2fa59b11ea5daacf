// Namespaces that the files of 014 and 015 name in using directives only: none of their types is
// used, so each holds one empty internal class that makes the namespace exist.

namespace Obratec.Error
{
	/// <summary>
	/// Being static, the class cannot be instantiated or derived from, and being internal it stays
	/// out of the assembly's public types, so it adds the namespace and nothing callable.
	/// </summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Tasking
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Store
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Util
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Xml
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Csg
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Virtuoso
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Projection
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Repository.Generic
{
	/// <summary>
	/// Each placeholder can repeat the name NamespacePlaceholder because each one's full name
	/// differs by the namespace around it, so the declarations never clash.
	/// </summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.ComponentModel.TypeConverters
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Presenter.ApplicationController
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Application.LaserEdge.Synchronization
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.LaserEdge.CustomPropertyGrid.DynamicCustomClass
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.LaserEdge.CustomPropertyGrid.GridListAttributes
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Renderer.Geometry
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Renderer.Geometry.ProjectionGeometry
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Renderer.Geometry.FocusMonitoring
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Renderer.Geometry.Clipping
{
	/// <summary>
	/// The class needs no members: the compiler only has to find some type declared in the
	/// namespace for a using directive naming it to resolve.
	/// </summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Renderer.Geometry.Display3D
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.DataBinding.PropertyPath
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.DataBinding.Attributes
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.DataBinding.Generic
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace LedSinks
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace OptimEntitiesLib
{
	/// <summary>
	/// If one of these classes is deleted and no other type declares its namespace, a using
	/// directive naming that namespace no longer compiles, since C# rejects directives for unknown
	/// namespaces.
	/// </summary>
	internal static class NamespacePlaceholder
	{
	}
}

// Framework namespaces that the files of 014 and 015 name in using directives only: none of
// their types is used, so each holds one empty internal class that makes the namespace exist.

namespace Obratec.CoreLaser.Files
{
	/// <summary>
	/// A static class cannot be instantiated and an internal one is hidden from other assemblies,
	/// so this type only gives the namespace a member; without it, or some other type declared in
	/// Obratec.CoreLaser.Files, any using directive naming this namespace fails to compile.
	/// </summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Optics
{
	/// <summary>
	/// Every placeholder shares one simple name, which is allowed because each sits in its own
	/// namespace; code should not name it, since a file importing two of these namespaces would
	/// find it ambiguous.
	/// </summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Vision
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Interface
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Simulation
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Annotation
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Calibration
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Calibration.Display2DCalibration
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Calibration.LocalizationCalibration
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Display3D
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Projection2D.Progressive2D
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Graphics
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.ProjectionTarget
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.CoreLaser.Projection.Projection3D.Targets
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Collections
{
	/// <summary>
	/// The Obratec.Core namespaces below follow the same pattern, with the placeholder as the only
	/// declaration in each.
	/// </summary>
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Drawing
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Tools
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Tracker
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Targets
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.XmlSettings
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Math
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.SurveyBar
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.CameraControlled
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Packets
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Core.Corrections
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace Obratec.Cameras
{
	internal static class NamespacePlaceholder
	{
	}
}

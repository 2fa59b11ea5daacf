using System;
using Ralronix.CLR.Core;
using System.Collections.Generic;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Base class for target outputs. This contains a member to determine if there is
	/// an error to report.
	/// </summary>
	public class TargetOutputGeometry : EventArgs
	{
		/// <summary>
		/// Report an error, OR ClrError.Planner for remote replies.
		/// </summary>
		public ClrError Error;
		/// <summary>
		/// Retrieve the _original_ data point index for reporting to Controller.
		/// </summary>
		public int InputIndex;
		/// <summary>
		/// Starts empty rather than null so callers can show it without a null check.
		/// </summary>
		public string ErrorString = "";

		public TargetOutputGeometry()
		{
		}
		/// <summary>
		/// The message comes from the controller's error lookup for this code.
		/// </summary>
		public TargetOutputGeometry(ClrError err)
		{
			Error = err;
			ErrorString = ClrController.ErrorLookup(err);
		}
		/// <summary>
		/// The given text is kept as is, even when it differs from the lookup text for the code.
		/// </summary>
		public TargetOutputGeometry(ClrError err, string strErr)
		{
			Error = err;
			ErrorString = strErr;
		}
	}

	/// <summary>
	/// TargetOutputGeometry class for storing a list of output PointGroup measurements.
	/// </summary>
	public class PointOutputGeometry : TargetOutputGeometry
	{
		/// <summary>
		/// Stored by reference; each point carries its own quality estimate.
		/// </summary>
		public List<AzElRangeQuality> Points;

		public PointOutputGeometry()
		{
			Points = new List<AzElRangeQuality>();
		}
		public PointOutputGeometry(List<AzElRangeQuality> pts)
		{
			Points = pts;
		}
	}

	/// <summary>
	/// TargetOutputGeometry class for storing a list of output AzElRangeVector measurements.
	/// </summary>
	public class VectorOutputGeometry : TargetOutputGeometry
	{
		public List<AzElRangeVectorQuality> Vectors;

		public VectorOutputGeometry()
		{
			Vectors = new List<AzElRangeVectorQuality>();
		}
		/// <summary>
		/// Stored by reference, not copied; a null list stays null.
		/// </summary>
		public VectorOutputGeometry(List<AzElRangeVectorQuality> vecs)
		{
			Vectors = vecs;
		}
	}

	/// <summary>
	/// TargetOutputGeometry class for storing a list of output ABG Frame transformation
	/// measurements.
	/// </summary>
	public class FrameOutputGeometry : TargetOutputGeometry
	{
		public List<FrameQuality> Frames;

		public FrameOutputGeometry()
		{
			Frames = new List<FrameQuality>();
		}
		/// <summary>
		/// Stored by reference, not copied; each frame carries its own quality.
		/// </summary>
		public FrameOutputGeometry(List<FrameQuality> frms)
		{
			Frames = frms;
		}
	}

	/// <summary>
	/// TargetOutputGeometry class for storing a single output PointGroup measurements.
	/// </summary>
	public class SinglePointOutputGeometry : TargetOutputGeometry
	{
		public AzElRangeQuality Point;

		public SinglePointOutputGeometry()
		{
			Point = new AzElRangeQuality();
		}
		public SinglePointOutputGeometry(AzElRangeQuality pt)
		{
			Point = pt;
		}
	}

	/// <summary>
	/// TargetOutputGeometry class for storing a single output AzElRangeVector measurement.
	/// </summary>
	public class SingleVectorOutputGeometry : TargetOutputGeometry
	{
		public AzElRangeVectorQuality Vector;

		public SingleVectorOutputGeometry()
		{
			Vector = new AzElRangeVectorQuality();
		}
		public SingleVectorOutputGeometry(AzElRangeVectorQuality vec)
		{
			Vector = vec;
		}
	}

	/// <summary>
	/// TargetOutputGeometry class for storing a single circle measurement.
	/// </summary>
	public class CircleOutputGeometry : TargetOutputGeometry
	{
		public AzElRangeVectorQuality Vector;
		public double Radius;

		/// <summary>
		/// With the default constructor, Error and InputIndex keep their zero defaults.
		/// </summary>
		public CircleOutputGeometry()
		{
			Vector = new AzElRangeVectorQuality();
			Radius = 0.0;
		}
		public CircleOutputGeometry(AzElRangeVectorQuality vec,
									double rad)
		{
			Vector = vec;
			Radius = rad;
		}
	}
}

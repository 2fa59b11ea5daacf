using System;
using System.Runtime.InteropServices;

namespace Ralronix.CLR.MathLibCS
{
	/// <summary>
	/// A 3D point, as seen by COM callers.
	/// </summary>
	[ComVisible(true)]
	public interface IAsiPoint3D
	{
		double X { get; set; }
		double Y { get; set; }
		double Z { get; set; }
	}

	/// <summary>
	/// A vector of n doubles, as seen by COM callers.
	/// </summary>
	[ComVisible(true)]
	public interface IAsiVectorN
	{
		double this[int index] { get; set; }
		int Dimension { get; }
		void ReDimension(int n);
	}

	[ComVisible(true)]
	public interface IAsiRotationMatrix
	{
	}

	[ComVisible(true)]
	public interface IAsiTransformationMatrix
	{
		IAsiPoint3D Origin { get; }
		IAsiRotationMatrix Matrix { get; }
		IAsiTransformationMatrix Transpose();
		IAsiPoint3D Multiply(IAsiPoint3D pt);
		IAsiPoint3D InverseMultiply(IAsiPoint3D pt);
	}

	[ComVisible(true)]
	public interface IAsiLeastSquaresTransformation
	{
		void AddControlPoint(IAsiPoint3D measuredPt, IAsiPoint3D controlCoordinate);
		bool GenerateTransformationFromMeasuredToControl(IAsiTransformationMatrix t, IAsiVectorN metricData);
		bool GenerateTransformationFromControlToMeasured(IAsiTransformationMatrix t, IAsiVectorN metricData);
	}
}

using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// A type of AsiABGTransformationMatrix with a quality member, for 
	/// output from the Vector Frame stuff
	/// </summary>
	public class FrameQuality: AsiABGTransformationMatrix
	{
		/// <summary>
		/// The quality estimate for this frame
		/// </summary>
		public double Quality = double.NaN;
		#region Constructors
		/// <summary>
		/// Quality stays NaN unless a constructor sets it; each constructor here always does.
		/// </summary>
		public FrameQuality(AsiABGTransformationMatrix tfm, double qual):
			base(tfm)
		{
			Quality = qual;
		}
		/// <summary>
		/// Only the X, Y and Z of the point are passed on, so the angles are given separately.
		/// </summary>
		public FrameQuality(AsiPoint3D pt, double alpha, double beta, double gamma, double qual) :
		base(pt.X, pt.Y, pt.Z, alpha, beta, gamma)
		{
			Quality = qual;
		}
		public FrameQuality(AzElRange aer, double alpha, double beta, double gamma, double qual) :
		base(aer, alpha, beta, gamma)
		{
			Quality = qual;
		}
		#endregion
	}
}

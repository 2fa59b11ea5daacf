/*
 * Holds the FrontBackDifference, the FrontMeasurement and BackMeasurement, and an ErrorMessage
 * string.
 */
using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.UI.ClrCtrls
{
	public class FlipTestResults
	{
		public AzElRange FrontBackDifference = new AzElRange();
		public AzElRangeQuality FrontMeasurement;
		public AzElRangeQuality BackMeasurement;
		public string ErrorMessage;
	}
}

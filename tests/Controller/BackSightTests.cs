using System.Collections.Generic;
using System.Threading;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Xunit;

namespace Ralronix.Tests.Controller
{
	[Collection("Controller")]
	public class BackSightTests
	{
		/// <summary>
		/// The flip test reads the ball in front sight and in back sight (el -pi - e) and reports
		/// the mean of the two, which is the ball centre when both readings agree.
		/// </summary>
		[Fact]
		public void R10_FlipTest_AveragesFrontAndBackSightToTheBallCentre()
		{
			using (Instrument ins = new Instrument())
			{
				ITarget target = System.Array.Find(ins.Controller.TargetCatalog.LoadedTargets,
					delegate(ITargetDescriptor t) { return t.Name == "FlipTest"; }).CreateNewTargetInstance();
				target.InputGeometry = new InputGeometryPointGroup(new List<AzElRange> { new AzElRange(new AsiPoint3D(-0.4, 0.1, 4.0)) });
				AsiPoint3D mean = null;
				TargetOutputGeometry end = null;
				ManualResetEvent done = new ManualResetEvent(false);
				target.OnTargetProgress += delegate(object s, TargetOutputGeometry e) { mean = ((PointOutputGeometry)e).Points[0].ToAsiPoint3D(); };
				target.OnTargetFinished += delegate(object s, TargetOutputGeometry e) { end = e; done.Set(); };
				target.BeginExecute(ins.Controller);
				Assert.True(done.WaitOne(20000), "flip test finished");
				Assert.True((int)end.Error == 0, end.ErrorString);
				Assert.Equal(-0.4, mean.X, 4);
				Assert.Equal(0.1, mean.Y, 4);
				Assert.Equal(4.0, mean.Z, 4);
			}
		}
	}
}

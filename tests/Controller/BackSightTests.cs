using System.Collections.Generic;
using System.Threading;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;
using Ralronix.Stubs.Instrument;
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
		public void FlipTest_AveragesFrontAndBackSightToTheBallCentre()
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

		/// <summary>
		/// A ball straight behind the instrument reads at az near +pi or -pi; the mean of a front
		/// and a back reading on either side of the wrap must still point behind.
		/// </summary>
		[Fact]
		public void FlipTest_BallBehindTheInstrument_AveragesAcrossTheAzimuthWrap()
		{
			using (Instrument ins = new Instrument())
			{
				ins.Server.Instrument.Scene.Balls.Add(new Sphere { Center = new V3(0.0, 0.1, -4.0), Radius = 0.0127 });
				ITarget target = System.Array.Find(ins.Controller.TargetCatalog.LoadedTargets,
					delegate(ITargetDescriptor t) { return t.Name == "FlipTest"; }).CreateNewTargetInstance();
				AzElRange behind = new AzElRange(new AsiPoint3D(0.0, 0.1, -4.0));
				target.InputGeometry = new InputGeometryPointGroup(new List<AzElRange> { behind, behind, behind, behind });
				List<AsiPoint3D> means = new List<AsiPoint3D>();
				ManualResetEvent done = new ManualResetEvent(false);
				target.OnTargetProgress += delegate(object s, TargetOutputGeometry e) { means.Add(((PointOutputGeometry)e).Points[0].ToAsiPoint3D()); };
				target.OnTargetFinished += delegate(object s, TargetOutputGeometry e) { done.Set(); };
				target.BeginExecute(ins.Controller);
				Assert.True(done.WaitOne(20000), "flip test finished");
				Assert.Equal(4, means.Count);
				foreach (AsiPoint3D mean in means)
					Assert.Equal(-4.0, mean.Z, 3);
			}
		}

		/// <summary>
		/// A run cancelled while its worker waits on the instrument, then started again, measures
		/// each ball once and finishes once: the cancelled worker does not carry on beside it.
		/// </summary>
		[Theory]
		[InlineData("FlipTest")]
		[InlineData("BackSideToolingBall")]
		[InlineData("ToolingBall")]
		public void BallTarget_CancelledThenStartedAgain_RunsOnce(string name)
		{
			using (Instrument ins = new Instrument())
			{
				ITarget target = System.Array.Find(ins.Controller.TargetCatalog.LoadedTargets,
					delegate(ITargetDescriptor t) { return t.Name == name; }).CreateNewTargetInstance();
				target.InputGeometry = new InputGeometryPointGroup(new List<AzElRange> { new AzElRange(new AsiPoint3D(-0.4, 0.1, 4.0)), new AzElRange(new AsiPoint3D(0.3, 0.3, 4.2)) });
				int points = 0, ends = 0;
				ManualResetEvent done = new ManualResetEvent(false);
				target.OnTargetProgress += delegate(object s, TargetOutputGeometry e) { points++; };
				target.OnTargetFinished += delegate(object s, TargetOutputGeometry e) { ends++; done.Set(); };
				target.BeginExecute(ins.Controller);
				Thread.Sleep(30);
				target.CancelExecution();
				done.Reset();
				points = ends = 0;
				target.BeginExecute(ins.Controller);
				Assert.True(done.WaitOne(20000), "second run finished");
				Thread.Sleep(2000);
				Assert.Equal(1, ends);
				Assert.Equal(2, points);
			}
		}
	}
}

using Xunit;

namespace Ralronix.Tests.RadarUI
{
    /// <summary>Single measurements from ClrSoftware's command line.</summary>
    [Collection("RadarUI forms")]
    public class CommandLineTests
    {
        [Fact]
        public void MeasurementWithNoTargetInTheBeamEndsWithItsError()
        {
            // The beam starts at az = el = 0, on the plate, away from every ball.
            int nExit;
            string strOut = TargetTests.ClrSoftwareRun(out nExit, null, "ToolingBall", "TB", "12.7");
            Assert.Equal(1, nExit);
            Assert.Contains("Error -10020", strOut);
        }
    }
}

namespace Ralronix.Surveyor.Configuration {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface ISurveyorConfiguration {
    }

    /// <summary>
    /// The configuration of a Surveyor environment: its frames, monuments and detector settings.
    /// </summary>
    [Serializable]
    public class SurveyorConfiguration : ISurveyorConfiguration {
        public List<FrameConfiguration> Frames = new List<FrameConfiguration>();
        public List<MonumentConfiguration> Monuments = new List<MonumentConfiguration>();
        public int DetectorNoiseThreshold;
        public int DetectorNoiseFloor;
    }
}

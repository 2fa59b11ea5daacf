namespace Ralronix.Surveyor.Configuration {
    using System;

    /// <summary>
    /// A fixed point of the environment with known coordinates, such as a transmitter's mount.
    /// </summary>
    [Serializable]
    public class MonumentConfiguration {
        public string Name;
        public double X, Y, Z;
    }
}

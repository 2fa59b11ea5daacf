/*
 * Serializable frame settings: a name, an enabled flag that starts true, and the frame's probe
 * tips, which can be looked up by name.
 */
namespace Ralronix.Surveyor.Configuration {
    using System;
    using System.Collections.ObjectModel;
    using Ralronix.Surveyor.ObjectModel;

    [Serializable]
    public class FrameConfiguration {
        public string Name;
        public bool Enabled = true;
        public ProbeTipCollection ProbeTips = new ProbeTipCollection();
    }

    [Serializable]
    public class ProbeTipCollection : Collection<ProbeTip> {
        /// <summary>
        /// Returns null when no tip has this name.
        /// </summary>
        public ProbeTip Get(string name) {
            // Linear search: if names repeat, the first match wins. The comparison is ordinal and
            // case-sensitive.
            foreach (ProbeTip tip in this) {
                if (tip.Name == name)
                    return tip;
            }
            return null;
        }
    }
}

using System;

namespace Ralronix.CLR.Common
{
    /// <summary>
    /// Thrown when the user cancels an operation (e.g. through a progress event's Cancel).
    /// </summary>
    public class MUserCancelledException : Exception
    {
        public MUserCancelledException() : base("User cancelled") { }

        public MUserCancelledException(string message) : base(message) { }
    }
}

using System.Runtime.InteropServices;
using System.Threading;

namespace Ralronix.Core.Util
{
    /// <summary>
    /// Provides functionality for high/low resolution time measurement.
    /// Points of time measurement is set by calling Start and Stop, elapsed
    /// points of time are obtained via InstantCounter or Duration.
    /// </summary>
    public class HighResolutionTimer
    {
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        /// <summary>
        /// Raw counter ticks. Convert them to seconds by dividing by freq.
        /// </summary>
        private long start;
        private long stop;
        private long freq;
        private long overhead;
        private long temp;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HighResolutionTimer()
        {
            start = 0;
            temp = 0;
            stop = 0;

            // The Frequency getter also writes freq itself, so this assignment stores the same
            // value twice.
            freq = Frequency;

            // Calling Start and Stop back to back measures their own cost. That cost is then
            // subtracted from every later reading.
            Start();
            Stop();

            overhead = stop - start;
        }

        /// <summary>
        /// Starts time measurement.
        /// </summary>
        public void Start()
        {
            // Gives up the rest of the time slice first, so the counter is sampled at the start of
            // a fresh slice. This lowers the chance that a thread switch lands inside the
            // measurement.
            Thread.Sleep(0);
            QueryPerformanceCounter(out start);
        }

        /// <summary>
        /// Stops time measurement.
        /// </summary>
        public void Stop()
        {
            QueryPerformanceCounter(out stop);
        }

        /// <summary>
        /// Value of the running counter used for measuring time.
        /// Use it between Start and Stop for ticking progress bars
        /// or similar progress indicators.
        /// </summary>
        public double InstantCounter
        {
            get
            {
                QueryPerformanceCounter(out temp);
                // Seconds since Start. It can be read while timing is still running.
                return (double)(temp - start - overhead) / (double)freq;
            }
        }

        /// <summary>
        /// Resolution of system timer - number of ticks per second.
        /// </summary>
        public long Frequency
        {
            get
            {
                // Throws Win32Exception when the system has no high-resolution counter.
                if (!QueryPerformanceFrequency(out freq))
                    throw new System.ComponentModel.Win32Exception();

                return freq;
            }
        }

        /// <summary>
        /// Ergonomic read of elapsed time in seconds between Start and Stop.
        /// </summary>
        public double Duration
        {
            get
            {
                // Valid only after Stop. Example: 5,000,000 ticks at freq 10,000,000 gives 0.5
                // seconds.
                return (double)(stop - start - overhead) / (double)freq;
            }
        }
    }
}

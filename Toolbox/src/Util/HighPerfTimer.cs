using System.ComponentModel;
using System.Diagnostics;

namespace Dorrevia.Toolbox.Util
{
    public class HighPerfTimer
    {
        private long startTime, stopTime;
        private long freq;

        // Constructor
        public HighPerfTimer()
        {
            startTime = 0;
            stopTime = 0;

            // The frequency is read once here; if the counter is unavailable the constructor
            // throws, so no instance can divide by a zero frequency.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                throw new Win32Exception();
            }
        }

        // Start the timer
        public void Start()
        {
            QueryPerformanceCounter(out startTime);
        }

        // Stop the timer
        public void Stop()
        {
            QueryPerformanceCounter(out stopTime);
        }

        // Returns the duration of the timer (in milliseconds)
        public double Duration
        {
            get
            {
                // Counter ticks divided by ticks per second give seconds, times 1000 milliseconds,
                // e.g. 3,000,000 ticks at 10 MHz gives 300 ms.
                return (double)(stopTime - startTime) / (double)freq * 1000.0;
            }
        }

        public double Elapsed
        {
            get
            {
                long curTime;
                QueryPerformanceCounter(out curTime);
                // Measures from Start to now without stopping; before Start is called startTime is
                // 0 and the result is the counter's whole value.
                return (double)(curTime - startTime) / (double)freq * 1000.0;
            }
        }

        // Stopwatch reads the same performance counter on Windows and has one on every other
        // platform, where Kernel32.dll is not there.
        private static bool QueryPerformanceCounter(
            out long lpPerformanceCount)
        {
            lpPerformanceCount = Stopwatch.GetTimestamp();
            return true;
        }

        private static bool QueryPerformanceFrequency(
            out long lpFrequency)
        {
            lpFrequency = Stopwatch.Frequency;
            return Stopwatch.IsHighResolution;
        }
    }
}

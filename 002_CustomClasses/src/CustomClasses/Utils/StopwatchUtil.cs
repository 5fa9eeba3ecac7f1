/*
 * Times a code segment from construction until it is ended, logging the result in seconds and
 * milliseconds; used in a using block, Dispose ends and logs it. The return-value variants stop
 * without logging. Because stopping an already stopped stopwatch has no effect, a later end call
 * reports the same elapsed time.
 */
using System;
using System.Diagnostics;



namespace CustomClasses.Utils
{
    class StopwatchUtil : IDisposable
    {
        private Stopwatch _watch;
        private string _segmentName;

        private Stopwatch Stopwatch => this._watch;

        public StopwatchUtil(string segmentName)
        {
            this._watch = new Stopwatch();
            this._watch.Start();
            this._segmentName = segmentName;
        }

        public static StopwatchUtil StartMeasuring(string measuredSegmentName)
        {
            return new StopwatchUtil(measuredSegmentName);
        }

        public void EndMeasuring(bool printInLog = true)
        {
            try
            {
                _watch.Stop();
                if (printInLog)
                {
                    // Prints with four decimals, for example a segment name followed by 0.0125s or
                    // 12.5000ms; any error while stopping or logging is logged instead of thrown.
                    Utility.Console.Log(string.Format("{0} took {1:F4}s or {2:F4}ms",
                        _segmentName,
                        _watch.Elapsed.TotalSeconds,
                        _watch.Elapsed.TotalMilliseconds)
                    );
                }
            }
            catch (Exception exception)
            {
                Utility.Console.LogError(exception);
            }
        }

        public float EndMeasuringAndReturnInSeconds()
        {
            EndMeasuring(false);
            float time = (float) this._watch.Elapsed.TotalSeconds;

            return time;
        }

        public float EndMeasuringAndReturnInMiliseconds()
        {
            EndMeasuring(false);
            float time = (float) this._watch.Elapsed.TotalMilliseconds;

            return time;
        }

        public void Dispose()
        {
            EndMeasuring();
        }
    }
}

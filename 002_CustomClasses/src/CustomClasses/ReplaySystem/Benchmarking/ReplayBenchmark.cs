/*
 * Measures frame times between StartBenchmark and EndBenchmark and appends a text summary to a
 * file. StartBenchmark registers the object for late ticks and sets _started. Each LateTick then
 * samples Time.unscaledDeltaTime, updates the running minimum and maximum, and stores the sample.
 * EndBenchmark unregisters, clears _started and calls Save, which derives the total, frame count,
 * average and frame rates from the stored samples.
 */
using System.Collections.Generic;
using Framework.Tick;
using System.Text;
using System.IO;
using UnityEngine;

namespace CustomClasses.ReplaySystem.Benchmarking
{
    public class ReplayBenchmark : ILateTickable
    {
        public bool _started;

        /// <summary>
        /// Samples, minimum and maximum are never cleared, so a second Start/End pair reports the
        /// frames of both runs together.
        /// </summary>
        private List<float> _perFrameDeltaTimes = new List<float>();

        private float _minDeltaTime = float.MaxValue, _maxDeltaTime = float.MinValue;

        public void StartBenchmark()
        {
            Utility.Console.Log("Starting benchmark");
            TickBehaviour.Instance.AddLate(this);
            _started = true;
        }

        public void LateTick(float deltaSec) { OnFrameTick(); }

        public void OnFrameTick()
        {
            // Unscaled time is sampled, so the measurement ignores Time.timeScale.
            float deltaTime = Time.unscaledDeltaTime;

            if (_started == false) return;

            if (deltaTime < _minDeltaTime) _minDeltaTime = deltaTime;
            if (deltaTime > _maxDeltaTime) _maxDeltaTime = deltaTime;

            _perFrameDeltaTimes.Add(deltaTime);
        }

        public void EndBenchmark()
        {
            // Ending when not started does nothing, so Save runs once per started benchmark.
            if (_started == false) return;

            Utility.Console.Log("Benchmark finished");

            TickBehaviour.Instance.RemoveLate(this);
            _started = false;

            Save();
        }

        private void Save()
        {
            StringBuilder resultString = new StringBuilder();

            float totalDeltaTimes = 0;
            float averageDeltaTime = 0;

            // Example: samples 0.02, 0.03 and 0.01 give a total of 0.06 s and an average of 0.02
            // s, reported as 50 FPS; with no samples the average is 0 / 0, which is NaN for float.
            foreach (float dTime in _perFrameDeltaTimes) { totalDeltaTimes += dTime; }

            averageDeltaTime = totalDeltaTimes / _perFrameDeltaTimes.Count;

            resultString.AppendLine($"Time: {totalDeltaTimes:F2}s");
            resultString.AppendLine($"Total frames: {_perFrameDeltaTimes.Count}");
            resultString.AppendLine();

            resultString.AppendLine($"Lowest Delta Time: {_minDeltaTime:F8} ({GetFramerateFromDeltaTime(_minDeltaTime):F4} FPS)");
            resultString.AppendLine($"Highest Delta Time: {_maxDeltaTime:F8} ({GetFramerateFromDeltaTime(_maxDeltaTime):F4} FPS)");
            resultString.AppendLine();

            resultString.AppendLine($"Average Delta Time of all frames: {averageDeltaTime} ({GetFramerateFromDeltaTime(averageDeltaTime):F4} FPS)");


            // Appends, so repeated runs add their reports one after another to benchmark.txt in
            // the folder above Application.dataPath.
            File.AppendAllText(Application.dataPath.FastConcat("/../benchmark.txt"), resultString.ToString());
        }

        private float GetFramerateFromDeltaTime(float deltaTime)
        {
            // Reciprocal of the frame time: 0.02 s gives 50 FPS.
            return 1 / deltaTime;
        }
    }
}

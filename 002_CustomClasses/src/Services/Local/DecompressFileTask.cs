/*
 * Decompresses one file into an output path synchronously inside Execute, timing the work with
 * StopwatchUtil, then marks itself done and raises every handler registered through OnComplete
 * with true. Inject must run before Execute, since both paths start unset.
 */
using CustomClasses;
using CustomClasses.Utils;
using Svelto.Tasks;
using System;

namespace Services.Local
{
    class DecompressFileTask : IDecompressFileTask
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }

        private string _filePath;
        private string _outPath;
        private event System.Action<bool> _onComplete;

        public DecompressFileTask()
        {
            isDone = false;
            _filePath = null;
        }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        /// <summary>
        /// Expects at least two entries: index 0 is the compressed source and index 1 the
        /// destination.
        /// </summary>
        public void Inject(string[] path)
        {
            _filePath = path[0];
            _outPath = path[1];
        }

        public void Execute()
        {
            StopwatchUtil samp = StopwatchUtil.StartMeasuring("Decompressing: " + _filePath);

            isDone = true;
            progress = 0;
            StartLoading();

            samp.EndMeasuring(true);
        }

        void StartLoading()
        {
            // If this throws, LoadingDone is skipped, so no completion handler runs and the
            // measurement started in Execute is never ended.
            CompressedFile.Decompress(_filePath, _outPath);

            LoadingDone();
        }

        void LoadingDone()
        {
            isDone = true;
            progress = 1f;

            if (_onComplete != null)
                _onComplete(true);
        }
    }
}

/*
 * Loads a list of asset bundles from disk one after another inside Execute, registering each with
 * AssetBundleContainer and answering with the full list. Progress rises by one share per file. Any
 * file that fails to load reports failure, completes with false and throws, which stops the loop
 * before succeed is called; an empty list only logs a warning and succeeds with an empty list.
 */
using System.Collections.Generic;
using Svelto.ServiceLayer;
using UnityEngine;
using Utility;

namespace Services.Local
{
    class LoadMultipleAssetBundlesRequest : ILoadMultipleAssetBundlesRequest
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }

        private List<string> _assetsToLoad;

        private IServiceAnswer<List<AssetBundle>> _answer;

        private System.Action<bool> _onComplete;

        private int _numToLoad, _numLoaded;

        public LoadMultipleAssetBundlesRequest()
        {
            isDone = false;
            _assetsToLoad = null;
        }

        public Svelto.Tasks.IAbstractTask OnComplete(System.Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        public void Inject(List<string> dependency)
        {
            _assetsToLoad = dependency;
            // Inject must run before Execute: this count drives both the empty-list branch and the
            // progress fraction.
            _numToLoad = _assetsToLoad.Count;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<List<AssetBundle>> answer)
        {
            _answer = answer;
            return this;
        }

        public void Execute()
        {
            progress = 0;
            StartLoading();
        }

        void StartLoading()
        {
            List<AssetBundle> assets = new List<AssetBundle>();

            if (_numToLoad > 0)
            {
                foreach (string fileToLoad in _assetsToLoad)
                {
                    AssetBundle ab = AssetBundle.CreateFromFile(fileToLoad);

                    // LoadingDone runs before Add, so a failed load throws without adding null to
                    // the answered list.
                    LoadingDone(ab, fileToLoad);

                    assets.Add(ab);
                }

            }
            else
                Console.LogWarning("a " + GetType().Name + " had no assets to load.");

            isDone = true;
            progress = 1f;

            if (_answer != null && _answer.succeed != null) _answer.succeed(assets);

            if (_onComplete != null)
                _onComplete(true);
        }

        void LoadingDone(AssetBundle asset, string actualPath)
        {
            _numLoaded += 1;
            // E.g. with 3 files progress goes 0.33, 0.67, then 1 as each load returns.
            progress = (float)_numLoaded / _numToLoad;

            if (asset == null)
            {
                Console.LogError("Error downloading: " + actualPath);

                if (_answer != null && _answer.failed != null)
                {
                    var dto = new ServiceBehaviour(StringCode.LOADING_BUNDLE);
                    dto.exceptionThrown = new System.Exception("Error downloading: " + actualPath);

                    _answer.failed(dto);
                }

                if (_onComplete != null)
                    _onComplete(false);
                
                throw new System.Exception("Error downloading: " + actualPath);
            }

            var fileNameArr = actualPath.Split('/');
            // Strips the directory and the .unity3d suffix, so Bundles/ui.unity3d is registered as
            // ui.
            var fileName = fileNameArr[fileNameArr.Length - 1].Replace(".unity3d", "");

            AssetBundleContainer.HandleLoadedBundle(fileName, asset);
        }
    }
}

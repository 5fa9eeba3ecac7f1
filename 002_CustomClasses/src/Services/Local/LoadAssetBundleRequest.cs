/*
 * Loads one asset bundle from disk synchronously and reports the outcome through an answer and
 * completion handlers. Inject supplies the path and whether the bundle is required; Execute reads
 * the file and LoadingDone decides the outcome. A missing required bundle reports failure,
 * completes with false and throws; a missing optional bundle still calls succeed with null and
 * completes with true. Loaded bundles are registered with AssetBundleContainer under their file
 * name.
 */
using Svelto.ServiceLayer;
using UnityEngine;
using Utility;

namespace Services.Local
{
    /// <summary>
    /// Pairs a bundle path with a flag telling LoadAssetBundleRequest whether a failed load must
    /// abort.
    /// </summary>
    class LoadAssetBundleDependency
    {
        internal string path;
        internal bool isRequired;

        public LoadAssetBundleDependency(string path, bool isRequired)
        {
            this.path = path;
            this.isRequired = isRequired;
        }
    }

    class LoadAssetBundleRequest : ILoadAssetBundleRequest
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }

        private string _fileName;
        private bool _required;

        private IServiceAnswer<AssetBundle> _answer;

        private System.Action<bool> _onComplete;

        public LoadAssetBundleRequest()
        {
            isDone = false;
            _fileName = null;
        }

        public Svelto.Tasks.IAbstractTask OnComplete(System.Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        public void Inject(LoadAssetBundleDependency dependency)
        {
            _fileName = dependency.path;
            _required = dependency.isRequired;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<AssetBundle> answer)
        {
            _answer = answer;
            return this;
        }

        public void Execute()
        {
            isDone = true;
            progress = 0;
            StartLoading();
        }

        void StartLoading()
        {
            AssetBundle ab = AssetBundle.CreateFromFile(_fileName);

            LoadingDone(ab, _fileName);
        }

        void LoadingDone(AssetBundle asset, string actualPath)
        {
            isDone = true;
            progress = 1f;

            // The exception below propagates out of Execute after failed and the false completion
            // have already run, so handlers see the failure before the caller does.
            if (asset == null && _required)
            {
                Console.LogError(string.Format("Error downloading: {0}. Required: {1}", actualPath, _required));

                if (_answer != null && _answer.failed != null)
                {
                    var dto = new ServiceBehaviour(StringCode.LOADING_BUNDLE);
                    dto.exceptionThrown = new System.Exception(
                        string.Format("Error downloading: {0}. Required: {1}", actualPath, _required));

                    _answer.failed(dto);
                }

                if (_onComplete != null)
                    _onComplete(false);
        
                throw new System.Exception(string.Format("Error downloading: {0}. Required: {1}", actualPath, _required));
            }

            // Registration with AssetBundleContainer sits inside this check, so a bundle loaded
            // without an answer carrying succeed is not registered, although handlers still
            // complete with true.
            if (_answer != null && _answer.succeed != null)
            {
                _answer.succeed(asset);

                if (asset != null)
                {
                    var fileNameArr = actualPath.Split('/');
                    // Keeps the last path segment minus .unity3d, e.g. Bundles/ui.unity3d becomes
                    // ui.
                    var fileName = fileNameArr[fileNameArr.Length - 1].Replace(".unity3d", "");

                    AssetBundleContainer.HandleLoadedBundle(fileName, asset);
                }
                else
                {
                    Console.LogWarning(string.Format("Asset {0} not loaded. Is it required? {1}", _fileName, _required));
                }
            }

            if (_onComplete != null)
                _onComplete(true);
        }
    }

}

using UnityEngine;
using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace Services.Local
{
    interface ILoadAssetBundleRequest : IServiceRequest, IServiceRequest<LoadAssetBundleDependency>, IAnswerOnComplete<AssetBundle>, IAbstractTask
    {
    }
}

using System.Collections.Generic;
using UnityEngine;
using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace Services.Local
{
    interface ILoadMultipleAssetBundlesRequest : IServiceRequest, IServiceRequest<List<string>>, IAnswerOnComplete<List<AssetBundle>>, IAbstractTask
    {
    }
}

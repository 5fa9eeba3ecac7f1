using System.Collections.Generic;
using Svelto.Tasks;

namespace Svelto.ServiceLayer
{
    internal interface ILoadOverclockerLevelDataFromCacheRequest : IServiceRequest, IAnswerOnComplete<Dictionary<uint, OverclockerLevelData>>, IAbstractTask
    {
    }
}

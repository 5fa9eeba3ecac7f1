using System.Collections.Generic;
using Svelto.Tasks;

namespace Svelto.ServiceLayer
{
    internal interface IDownloadOverclockerLevelDataRequest : IServiceRequest, IAnswerOnComplete<Dictionary<uint, OverclockerLevelData>>, IAbstractTask
    {
    }
}

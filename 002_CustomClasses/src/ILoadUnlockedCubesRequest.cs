/*
 * Service request that answers with a list of uint on completion and can clear its cache.
 */
using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadUnlockedCubesRequest : IServiceRequest, IAnswerOnComplete<List<uint>>
{
    void ClearCache();
}

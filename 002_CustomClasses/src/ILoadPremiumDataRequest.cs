/*
 * Service request that answers with a TimeSpan on completion and can clear its cache.
 */
using System;
using Svelto.ServiceLayer;

internal interface ILoadPremiumDataRequest : IServiceRequest, IAnswerOnComplete<TimeSpan>
{
    void ClearCache();
}

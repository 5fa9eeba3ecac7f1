using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface IGetOnlinePlayerCountsRequest : IServiceRequest, IAnswerOnComplete<Dictionary<string, uint>>
{
}

using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadPlayerStatsRequest : IServiceRequest, IAnswerOnComplete<Dictionary<string, uint>>
{
}

using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface IGetLobbyPlayerCountsRequest : IServiceRequest, IAnswerOnComplete<Dictionary<uint, uint>>
{
}

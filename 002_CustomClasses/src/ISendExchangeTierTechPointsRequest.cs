using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ISendExchangeTierTechPointsRequest : IServiceRequest, IServiceRequest<Dictionary<uint, uint>>, IAnswerOnComplete<ExchangeTpServiceData>
{
}

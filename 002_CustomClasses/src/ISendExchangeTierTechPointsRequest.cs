using System.Collections.Generic;
using Services;
using Svelto.ServiceLayer;

internal interface ISendExchangeTierTechPointsRequest : IServiceRequest, IServiceRequest<Dictionary<uint, uint>>, IAnswerOnComplete<ExchangeTpServiceData>
{
}

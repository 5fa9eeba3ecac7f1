using System.Collections.Generic;
using Services;
using Svelto.ServiceLayer;
using Svelto.Tasks;

internal interface ISendExchangeTierTechPointsRequest : IServiceRequest, IServiceRequest<Dictionary<uint, uint>>, IAnswerOnComplete<ExchangeTpServiceData>, IAbstractTask
{
}

using Svelto.ServiceLayer;
using Svelto.Tasks;

internal interface ILoadGarageDataRequest : IServiceRequest, IAnswerOnComplete<LoadGarageDataRequestResponse>, IAbstractTask
{
}

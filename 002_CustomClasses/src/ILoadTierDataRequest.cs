using Svelto.Tasks;
using Svelto.ServiceLayer;

internal interface ILoadTierDataRequest : IServiceRequest, IAnswerOnComplete<LoadTierDataResponse>, IAbstractTask
{
}

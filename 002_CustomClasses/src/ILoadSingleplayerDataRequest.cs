using Svelto.Tasks;
using Svelto.ServiceLayer;

internal interface ILoadSingleplayerDataRequest : IServiceRequest, IServiceRequest<int>, IAnswerOnComplete<SingleplayerData>, IAbstractTask
{
}

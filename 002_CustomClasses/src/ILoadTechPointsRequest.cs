using Svelto.ServiceLayer;

internal interface ILoadTechPointsRequest : IServiceRequest, IAnswerOnComplete<LoadTechPointsAnswer>
{
}

using Svelto.ServiceLayer;

internal interface ILoadTotalRPEarnedRequest : IServiceRequest, IAnswerOnComplete<uint[]>
{
}

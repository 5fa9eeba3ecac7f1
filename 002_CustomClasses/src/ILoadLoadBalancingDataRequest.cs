using Svelto.ServiceLayer;

internal interface ILoadLoadBalancingDataRequest : IServiceRequest, IAnswerOnComplete<LoadLoadBalancingDataResponse>
{
}

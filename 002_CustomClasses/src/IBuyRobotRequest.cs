using Svelto.ServiceLayer;

internal interface IBuyRobotRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete<BuyRobotResponse>
{
}

using Svelto.ServiceLayer;

internal interface ISellRobotRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete<uint>
{
}

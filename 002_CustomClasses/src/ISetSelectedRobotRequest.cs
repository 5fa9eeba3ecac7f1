using Svelto.ServiceLayer;

internal interface ISetSelectedRobotRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete<uint>
{
}

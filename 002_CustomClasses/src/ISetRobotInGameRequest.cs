using Svelto.ServiceLayer;

internal interface ISetRobotInGameRequest : IServiceRequest, IServiceRequest<float>, IAnswerOnComplete<bool>
{
}

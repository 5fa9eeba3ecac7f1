using Svelto.ServiceLayer;

internal interface ISetRobotNameRequest : IServiceRequest, IServiceRequest<SetRobotNameDependency>, IAnswerOnComplete<string>
{
}

using Svelto.ServiceLayer;

internal interface ILoadRobotDragDataRequest : IServiceRequest, IAnswerOnComplete<RobotDragData>
{
}

using Svelto.ServiceLayer;

internal interface ILoadMegabotDataRequest : IServiceRequest, IAnswerOnComplete<LoadMegabotDataDependency>
{
}

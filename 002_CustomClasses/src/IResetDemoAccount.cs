using Svelto.ServiceLayer;

internal interface IResetDemoAccount : IServiceRequest, IAnswerOnComplete
{
}

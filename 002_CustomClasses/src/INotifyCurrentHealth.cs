using Svelto.ServiceLayer;

internal interface INotifyCurrentHealth : IServiceRequest, IServiceRequest<float>, IAnswerOnComplete
{
}

using Svelto.ServiceLayer;

internal interface IClearMachineRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete
{
}

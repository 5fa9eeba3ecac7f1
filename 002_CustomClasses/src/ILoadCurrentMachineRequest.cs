using Svelto.ServiceLayer;

internal interface ILoadCurrentMachineRequest : IServiceRequest, IAnswerOnComplete<LoadMachineResult>
{
}

using Svelto.ServiceLayer;

internal interface ISaveMachineRequest : IServiceRequest, IServiceRequest<SaveMachineDependency>, IAnswerOnComplete
{
}

using Svelto.ServiceLayer;

internal interface ILoadMachineRequest : IServiceRequest, IServiceRequest<GarageSlotParam>, IAnswerOnComplete<LoadMachineResult>
{
}

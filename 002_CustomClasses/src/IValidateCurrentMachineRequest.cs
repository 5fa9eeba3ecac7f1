using Svelto.ServiceLayer;

internal interface IValidateCurrentMachineRequest : IServiceRequest, IAnswerOnComplete<ValidateCurrentMachineData>
{
}

using Svelto.ServiceLayer;
using Svelto.Tasks;

internal interface IConfirmAltMachineSelection : IServiceRequest, IServiceRequest<int[]>, IAnswerOnComplete<int>, IAbstractTask
{
}

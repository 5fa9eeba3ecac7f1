using Svelto.ServiceLayer;
using Svelto.Tasks;

internal interface ILoadAltMachineSelectionRequest : IServiceRequest, IAnswerOnComplete<AltMachineSelectionData>, IAbstractTask
{
}

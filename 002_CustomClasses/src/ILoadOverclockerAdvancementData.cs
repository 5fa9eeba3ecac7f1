using Svelto.ServiceLayer;
using Svelto.Tasks;

internal interface ILoadOverclockerAdvancementData : IServiceRequest, IAnswerOnComplete<OverclockerAdvancementData>, IAbstractTask
{
}

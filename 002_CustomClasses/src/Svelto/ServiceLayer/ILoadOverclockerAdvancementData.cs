using Svelto.Tasks;

namespace Svelto.ServiceLayer
{
    internal interface ILoadOverclockerAdvancementData : IServiceRequest, IAnswerOnComplete<OverclockerAdvancementData>, IAbstractTask
    {
    }
}

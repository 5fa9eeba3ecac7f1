using Svelto.Tasks;

namespace Svelto.ServiceLayer
{
    internal interface ILoadARBlinkAvailabilityRequest : IServiceRequest, IAnswerOnComplete<BlinkData>, IAbstractTask
    {
    }
}

using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace CustomClasses.Seasonal
{
    interface ILoadNetworkSettingsRequest : IServiceRequest, IAnswerOnComplete<bool>, IAbstractTask
    {
    }
}

using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace Services.Local
{
    interface ILoadLocalConfigRequest : IServiceRequest, ITask
    {
    }
}

using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace Services.Local
{
    interface IDecompressFileTask : IServiceRequest, IServiceRequest<string[]>, ITask
    {
    }
}

using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace CustomClasses.Mothership.CubeTags
{
    interface ILoadCubeTagDataRequest : IServiceRequest, ITask
    {
    }
}

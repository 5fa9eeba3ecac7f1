using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace CustomClasses.Mothership.CubeDescriptions
{
    interface ILoadCubeDescriptionDataRequest : IServiceRequest, ITask
    {
    }
}

using Svelto.ServiceLayer;

namespace CustomClasses.Hotbar.ServiceLayer
{
    interface ISaveCubeHotbarLayout : IServiceRequest, IServiceRequest<CubeTypeID?[]>
    {
    }
}

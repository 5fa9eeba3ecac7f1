using Services;
using Svelto.ServiceLayer;

internal interface IUnlockCubeRequest : IServiceRequest, IServiceRequest<uint[]>, IAnswerOnComplete<UnlockCubeData>
{
}

using Svelto.ServiceLayer;

internal interface ISaveDamagedCubesRequest : IServiceRequest, IServiceRequest<SaveDamagedCubesDependency>, IAnswerOnComplete<bool>
{
}

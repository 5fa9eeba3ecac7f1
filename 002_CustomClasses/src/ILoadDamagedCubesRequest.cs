using Svelto.ServiceLayer;

internal interface ILoadDamagedCubesRequest : IServiceRequest, IAnswerOnComplete<LoadDamagedCubesResult>
{
}

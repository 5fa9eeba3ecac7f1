using Svelto.ServiceLayer;

internal interface IRepairDamagedCubesRequest : IServiceRequest, IAnswerOnComplete
{
}

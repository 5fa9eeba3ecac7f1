using Svelto.ServiceLayer;

internal interface ILoadCPUBonusRequest : IServiceRequest, IAnswerOnComplete<uint>
{
}

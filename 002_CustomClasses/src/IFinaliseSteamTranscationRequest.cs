using Svelto.ServiceLayer;

internal interface IFinaliseSteamTranscationRequest : IServiceRequest, IServiceRequest<ulong>, IAnswerOnComplete
{
}

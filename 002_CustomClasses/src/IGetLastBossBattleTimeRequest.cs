using Svelto.ServiceLayer;

internal interface IGetLastBossBattleTimeRequest : IServiceRequest, IAnswerOnComplete<LastBossBattleTimeDependency>
{
}

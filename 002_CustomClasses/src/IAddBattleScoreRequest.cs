using Svelto.ServiceLayer;

internal interface IAddBattleScoreRequest : IServiceRequest, IAnswerOnComplete<BattleScoreServiceAnswer>
{
}

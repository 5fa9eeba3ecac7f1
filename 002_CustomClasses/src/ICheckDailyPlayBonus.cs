using Svelto.ServiceLayer;

internal interface ICheckDailyPlayBonus : IServiceRequest, IAnswerOnComplete<DailyPlayBonusResult>
{
}

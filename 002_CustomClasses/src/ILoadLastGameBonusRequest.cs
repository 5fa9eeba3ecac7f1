using Svelto.ServiceLayer;

internal interface ILoadLastGameBonusRequest : IServiceRequest, IAnswerOnComplete<LastGameAwardedBonusesData>
{
}

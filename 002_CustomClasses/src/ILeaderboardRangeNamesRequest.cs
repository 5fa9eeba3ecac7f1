using Svelto.ServiceLayer;

internal interface ILeaderboardRangeNamesRequest : IServiceRequest, IAnswerOnComplete<string[]>
{
}

using Svelto.ServiceLayer;

internal interface ILeaderboardPlayerIndexRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete<LeaderboardPlayerIndexServiceAnswer>
{
}

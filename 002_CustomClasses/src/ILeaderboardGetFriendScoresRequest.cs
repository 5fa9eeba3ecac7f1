using Svelto.ServiceLayer;

internal interface ILeaderboardGetFriendScoresRequest : IServiceRequest, IServiceRequest<LeaderboardGetFriendScoresDependency>, IAnswerOnComplete<LeaderboardFriendScoresServiceAnswer>
{
}

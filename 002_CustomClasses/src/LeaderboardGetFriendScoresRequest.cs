using System.Collections.Generic;
using PlayerIOClient;

sealed class LeaderboardGetFriendScoresRequest : ResultRequest<LeaderboardFriendScoresServiceAnswer>, ILeaderboardGetFriendScoresRequest
{
    LeaderboardGetFriendScoresDependency _dependency;

    public LeaderboardGetFriendScoresRequest() : base(StringCode.LEADERBOARD_GET_FRIEND_SCORES) { }

    public void Inject(LeaderboardGetFriendScoresDependency dependency)
    {
        _dependency = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.LeaderboardGetFriendScores);
        mex.Add(_dependency.tier);
        mex.Add(_dependency.friends.Length);
        for (int i = 0; i < _dependency.friends.Length; i++)
            mex.Add(_dependency.friends[i]);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        var result = new LeaderboardFriendScoresServiceAnswer();
        result.tier = mex.GetUInt(index++);

        // One score per friend in the order sent, then the local player's own score last.
        int count = mex.GetInt(index++);
        result.playerScores = new List<uint>(count);
        for (int i = 0; i < count; i++)
            result.playerScores.Add(mex.GetUInt(index++));

        AnswerOnSuccess(result);
    }
}

using System.Collections.Generic;
using PlayerIOClient;
using Svelto.ServiceLayer;

sealed class LeaderboardPlayerIndexRequest : ResultRequest<LeaderboardPlayerIndexServiceAnswer>, ILeaderboardPlayerIndexRequest
{
    uint _tier;

    public LeaderboardPlayerIndexRequest() : base(StringCode.LEADERBOARD_GET_PLAYER_RANGE_AND_INDEX) { }

    public void Inject(uint dependency)
    {
        _tier = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.LeaderboardGetPlayerRangeAndRank);
        mex.Add(_tier);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        var result = new LeaderboardPlayerIndexServiceAnswer();
        result.thisLeagueTier = mex.GetUInt(index++);
        result.rankFirstPlayerInList = mex.GetUInt(index++);
        result.playerRankInRange = mex.GetUInt(index++);
        result.nextLeagueLowestScore = mex.GetUInt(index++);
        result.prevLeagueHighestScore = mex.GetUInt(index++);

        // Then a count and (name, score) pairs, best first.
        int count = mex.GetInt(index++);
        result.playerNames = new List<string>(count);
        result.playerScores = new List<uint>(count);
        for (int i = 0; i < count; i++)
        {
            result.playerNames.Add(mex.GetString(index++));
            result.playerScores.Add(mex.GetUInt(index++));
        }

        AnswerOnSuccess(result);
    }
}

using PlayerIOClient;

sealed class LeaderboardRangeNamesRequest : ResultRequest<string[]>, ILeaderboardRangeNamesRequest
{
    public LeaderboardRangeNamesRequest() : base(StringCode.LEADERBOARD_GET_RANGE_NAMES) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.LeaderboardGetRangeNames);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        string[] names = new string[count];
        for (int i = 0; i < count; i++)
            names[i] = mex.GetString(index++);

        AnswerOnSuccess(names);
    }
}

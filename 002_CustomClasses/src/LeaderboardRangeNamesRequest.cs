using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class LeaderboardRangeNamesRequest : BaseService, ILeaderboardRangeNamesRequest
{
    public LeaderboardRangeNamesRequest() : base(StringCode.LEADERBOARD_GET_RANGE_NAMES) { }

    public IServiceRequest SetAnswer(IServiceAnswer<string[]> answer)
    {
        _answer = answer;
        return this;
    }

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

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<string[]>;
            if (answer != null && answer.succeed != null)
                answer.succeed(names);
        };
    }
}

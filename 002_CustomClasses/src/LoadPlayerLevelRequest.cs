using PlayerIOClient;

sealed class LoadPlayerLevelRequest : ResultRequest<uint[]>, ILoadPlayerLevelRequest
{
    public LoadPlayerLevelRequest() : base(StringCode.LOAD_PLAYER_LEVEL) { }

    protected override Message SetupMessage()
    {
        return Message.Create("LoadPlayerLevel");
    }

    /// <summary>
    /// The reply carries the level alone; it is answered as a one-element array.
    /// </summary>
    protected override void ParseData(Message mex)
    {
        uint[] level = new uint[] { mex.GetUInt(0) };

        AnswerOnSuccess(level);
    }
}

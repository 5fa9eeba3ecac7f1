using PlayerIOClient;

sealed class LoadCPUBonusRequest : ResultRequest<uint>, ILoadCPUBonusRequest
{
    public LoadCPUBonusRequest() : base(StringCode.LOAD_CPUBONUS) { }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.LoadCPUBonus);
    }

    protected override void ParseData(Message mex)
    {
        uint bonus = mex.GetUInt(0);

        AnswerOnSuccess(bonus);
    }
}

using PlayerIOClient;
using Services.Web.Internal;

/// <summary>
/// Answers the megabot tier and the megaboss CPU, from the cache once loaded; each answer is a copy.
/// </summary>
sealed class LoadMegabotDataRequest : CachedRequest<LoadMegabotDataDependency>, ILoadMegabotDataRequest
{
    public LoadMegabotDataRequest() : base(StringCode.LOAD_MEGABOT_DATA) { }

    protected override bool isCached => CacheDTO.megabotData != null;

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.LoadMegabotData);
    }

    protected override void ParseData(Message mex)
    {
        CacheDTO.megabotData = new LoadMegabotDataDependency(mex.GetUInt(0), mex.GetUInt(1));

        _onSuccessCallback = Answer;
    }

    protected override LoadMegabotDataDependency CachedResult()
    {
        return new LoadMegabotDataDependency(CacheDTO.megabotData);
    }
}

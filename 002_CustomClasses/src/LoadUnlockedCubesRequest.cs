using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;
using Svelto.Tasks;

/// <summary>
/// Answers the unlocked cube ids, from the cache until ClearCache. Also a task, so the tech tree
/// can wait for it among its loads.
/// </summary>
sealed class LoadUnlockedCubesRequest : CachedLoadRequest<List<uint>>, ILoadUnlockedCubesRequest, ITask
{
    public LoadUnlockedCubesRequest() : base(StringCode.LOAD_UNLOCKED_CUBES) { }

    public void ClearCache()
    {
        CacheDTO.unlockedCubes = null;
    }

    protected override bool isCached => CacheDTO.unlockedCubes != null;

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.RetrieveUnlockedCubes);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        List<uint> unlocked = new List<uint>(count);
        for (int i = 0; i < count; i++)
            unlocked.Add(mex.GetUInt(index++));

        CacheDTO.unlockedCubes = unlocked;

        _onSuccessCallback = Answer;
    }

    protected override List<uint> CachedResult()
    {
        return new List<uint>(CacheDTO.unlockedCubes);
    }
}

using System;
using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using Svelto.Tasks;

/// <summary>
/// Answers the unlocked cube ids, from the cache until ClearCache. Also a task, so the tech tree
/// can wait for it among its loads.
/// </summary>
sealed class LoadUnlockedCubesRequest : BaseService, ILoadUnlockedCubesRequest, ITask
{
    Action<bool> _onComplete;

    public bool isDone { get; private set; }
    public float progress { get; private set; }

    public LoadUnlockedCubesRequest() : base(StringCode.LOAD_UNLOCKED_CUBES) { }

    public IServiceRequest SetAnswer(IServiceAnswer<List<uint>> answer)
    {
        _answer = answer;
        return this;
    }

    public IAbstractTask OnComplete(Action<bool> action)
    {
        _onComplete += action;
        return this;
    }

    public void ClearCache()
    {
        CacheDTO.unlockedCubes = null;
    }

    public override void Execute()
    {
        if (CacheDTO.unlockedCubes == null)
            base.Execute();
        else
            Answer();
    }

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

    void Answer()
    {
        var answer = _answer as IServiceAnswer<List<uint>>;
        if (answer != null && answer.succeed != null)
            answer.succeed(new List<uint>(CacheDTO.unlockedCubes));

        isDone = true;
        progress = 1f;
        if (_onComplete != null)
            _onComplete(true);
    }
}

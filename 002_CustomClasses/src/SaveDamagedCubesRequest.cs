using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Services.Web.Internal;

sealed class SaveDamagedCubesRequest : BaseService, ISaveDamagedCubesRequest
{
    SaveDamagedCubesDependency _dependency;

    public SaveDamagedCubesRequest() : base(StringCode.SAVE_DAMAGED_CUBES) { }

    public void Inject(SaveDamagedCubesDependency dependency)
    {
        _dependency = dependency;
    }

    public IServiceRequest SetAnswer(IServiceAnswer<bool> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create("SaveDamagedCubes");
        mex.Add(_dependency.isDestroyed);
        mex.Add(_dependency.cubesDamagedHealths.Count);
        foreach (KeyValuePair<uint, uint> pair in _dependency.cubesDamagedHealths)
        {
            mex.Add(pair.Key);
            mex.Add(pair.Value);
        }
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        // The mothership's repair animation reads these back through LoadDamagedCubesRequest.
        CacheDTO.cubesWeRepair = new Dictionary<uint, uint>(_dependency.cubesDamagedHealths);

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<bool>;
            if (answer != null && answer.succeed != null)
                answer.succeed(true);
        };
    }
}

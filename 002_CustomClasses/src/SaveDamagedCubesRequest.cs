using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;

sealed class SaveDamagedCubesRequest : ResultRequest<bool>, ISaveDamagedCubesRequest
{
    SaveDamagedCubesDependency _dependency;

    public SaveDamagedCubesRequest() : base(StringCode.SAVE_DAMAGED_CUBES) { }

    public void Inject(SaveDamagedCubesDependency dependency)
    {
        _dependency = dependency;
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

        AnswerOnSuccess(true);
    }
}

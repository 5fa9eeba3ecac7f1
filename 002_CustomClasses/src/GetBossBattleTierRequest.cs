using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// Sends the player count then the names; the reply is the boss battle tier.
/// </summary>
sealed class GetBossBattleTierRequest : ResultRequest<uint>, IGetBossBattleTierRequest
{
    List<string> _playerNames;

    public GetBossBattleTierRequest() : base(StringCode.BOSS_BATTLE_TIER_REQUEST_FAILED) { }

    public void Inject(List<string> dependency)
    {
        _playerNames = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.GetBossBattleTier);
        mex.Add(_playerNames.Count);
        for (int i = 0; i < _playerNames.Count; i++)
            mex.Add(_playerNames[i]);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        uint tier = mex.GetUInt(0);

        AnswerOnSuccess(tier);
    }
}

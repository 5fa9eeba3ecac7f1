using PlayerIOClient;
using Svelto.ServiceLayer;
using Services.Web.Internal;

sealed class FinaliseSteamTranscationRequest : NoResultRequest, IFinaliseSteamTranscationRequest
{
    ulong _orderId;

    public FinaliseSteamTranscationRequest() : base(StringCode.FINALISE_STEAM_TRANSACTION) { }

    public void Inject(ulong dependency)
    {
        _orderId = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.FinaliseSteamTransaction);
        mex.Add(_orderId);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        // The balance changed server side; the wallet is reloaded by the caller.
        CacheDTO.wallet = null;

        _onSuccessCallback = Answer;
    }
}

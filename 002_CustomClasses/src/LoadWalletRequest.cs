using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.ServiceLayer;

/// <summary>
/// Answers soft currency at 0 and hard currency at 1. Injecting true skips the cached wallet.
/// </summary>
sealed class LoadWalletRequest : BaseService, ILoadWalletRequest
{
    bool _forceRefresh;

    public LoadWalletRequest() : base(StringCode.LOAD_WALLET) { }

    public void Inject(bool forceRefresh)
    {
        _forceRefresh = forceRefresh;
    }

    public IServiceRequest SetAnswer(IServiceAnswer<uint[]> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (_forceRefresh || CacheDTO.wallet == null)
            base.Execute();
        else
        {
            var answer = _answer as IServiceAnswer<uint[]>;
            if (answer != null && answer.succeed != null)
                answer.succeed(new uint[] { CacheDTO.wallet[0], CacheDTO.wallet[1] });
        }
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.LoadWallet);
    }

    protected override void ParseData(Message mex)
    {
        uint[] wallet = new uint[] { mex.GetUInt(0), mex.GetUInt(1) };
        CacheDTO.wallet = wallet;

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<uint[]>;
            if (answer != null && answer.succeed != null)
                answer.succeed(new uint[] { wallet[0], wallet[1] });
        };
    }
}

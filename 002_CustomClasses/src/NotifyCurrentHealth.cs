using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class NotifyCurrentHealth : BaseService, INotifyCurrentHealth
{
    float _health;

    public NotifyCurrentHealth() : base(StringCode.NOTIFY_CURRENT_HEALTH) { }

    public void Inject(float dependency)
    {
        _health = dependency;
    }

    public IServiceRequest SetAnswer(IServiceAnswer answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.NotifyCurrentHealth);
        mex.Add(_health);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer;
            if (answer != null && answer.succeed != null)
                answer.succeed();
        };
    }
}

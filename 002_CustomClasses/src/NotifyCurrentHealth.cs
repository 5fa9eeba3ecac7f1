using PlayerIOClient;

sealed class NotifyCurrentHealth : NoResultRequest, INotifyCurrentHealth
{
    float _health;

    public NotifyCurrentHealth() : base(StringCode.NOTIFY_CURRENT_HEALTH) { }

    public void Inject(float dependency)
    {
        _health = dependency;
    }

    protected override Message SetupMessage()
    {
        Message mex = Message.Create(WebServices.NotifyCurrentHealth);
        mex.Add(_health);
        return mex;
    }

    protected override void ParseData(Message mex)
    {
        _onSuccessCallback = Answer;
    }
}

using Svelto.ServiceLayer;

/// <summary>
/// User options hold no values yet, so there is nothing to store; success is reported at once.
/// </summary>
sealed class SaveUserOptionsRequest : ISaveUserOptionsRequest
{
    IServiceAnswer _answer;

    public void Inject(UserOptionsData dependency) { }

    public IServiceRequest SetAnswer(IServiceAnswer answer)
    {
        _answer = answer;
        return this;
    }

    public void Execute()
    {
        if (_answer != null && _answer.succeed != null)
            _answer.succeed();
    }
}

using Svelto.ServiceLayer;

/// <summary>
/// User options hold no values yet, so this answers an empty set without contacting anything.
/// </summary>
sealed class LoadUserOptionsRequest : ILoadUserOptionsRequest
{
    IServiceAnswer<UserOptionsData> _answer;

    public IServiceRequest SetAnswer(IServiceAnswer<UserOptionsData> answer)
    {
        _answer = answer;
        return this;
    }

    public void Execute()
    {
        if (_answer != null && _answer.succeed != null)
            _answer.succeed(new UserOptionsData());
    }
}

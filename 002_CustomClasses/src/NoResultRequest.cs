using System;
using Services.Web;
using Svelto.ServiceLayer;

/// <summary>
/// A web service call whose reply carries no result: on success the answer is only told it
/// succeeded.
/// </summary>
abstract class NoResultRequest : BaseService, IServiceRequest
{
    protected NoResultRequest(Enum errorCode) : base(errorCode) { }

    public IServiceRequest SetAnswer(IServiceAnswer answer)
    {
        _answer = answer;
        return this;
    }

    protected void Answer()
    {
        var answer = _answer as IServiceAnswer;
        if (answer != null && answer.succeed != null)
            answer.succeed();
    }
}

using System;
using Services.Web;
using Svelto.ServiceLayer;

/// <summary>
/// A web service call whose reply is parsed into one result, which the answer gets on success.
/// </summary>
abstract class ResultRequest<TResult> : BaseService, IServiceRequest
{
    protected ResultRequest(Enum errorCode) : base(errorCode) { }

    public IServiceRequest SetAnswer(IServiceAnswer<TResult> answer)
    {
        _answer = answer;
        return this;
    }

    /// <summary>
    /// Called from ParseData: on success the answer gets result.
    /// </summary>
    protected void AnswerOnSuccess(TResult result)
    {
        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<TResult>;
            if (answer != null && answer.succeed != null)
                answer.succeed(result);
        };
    }
}

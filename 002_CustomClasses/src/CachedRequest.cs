using System;
using Services.Web;
using Svelto.ServiceLayer;

/// <summary>
/// A load whose reply is kept in CacheDTO: the message is sent only while nothing is cached, and
/// the answer is always given from the cache.
/// </summary>
abstract class CachedRequest<TResult> : BaseService, IServiceRequest
{
    protected CachedRequest(Enum errorCode) : base(errorCode) { }

    protected abstract bool isCached { get; }

    /// <summary>
    /// What the answer gets, read from the cache; only asked for when the answer listens.
    /// </summary>
    protected abstract TResult CachedResult();

    public IServiceRequest SetAnswer(IServiceAnswer<TResult> answer)
    {
        _answer = answer;
        return this;
    }

    public override void Execute()
    {
        if (!isCached)
            base.Execute();
        else
            Answer();
    }

    protected virtual void Answer()
    {
        var answer = _answer as IServiceAnswer<TResult>;
        if (answer != null && answer.succeed != null)
            answer.succeed(CachedResult());
    }
}

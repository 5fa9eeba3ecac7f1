using System.Collections.Generic;
using ExitGames.Client.Photon;
using Svelto.ServiceLayer;

/// <summary>
/// A web services request without parameters whose reply (parameter 1) is kept in CacheDTO: it is
/// sent only while nothing is cached, and the answer is always given from the cache.
/// </summary>
internal abstract class CachedWebServicesStaticRequest<TResult> : WebServicesStaticRequest, IServiceRequest
{
    protected CachedWebServicesStaticRequest(StringCode errorCode) : base(errorCode, 0) { }

    protected abstract bool isCached { get; }

    protected abstract void StoreInCache(Dictionary<string, Hashtable> data);

    protected abstract TResult CachedResult();

    public IServiceRequest SetAnswer(IServiceAnswer<TResult> answer)
    {
        _answer = answer;
        return this;
    }

    protected override OperationRequest BuildOpRequest()
    {
        OperationRequest request = new OperationRequest();
        request.Parameters = new Dictionary<byte, object>();
        request.OperationCode = OperationCode;
        return request;
    }

    public override void Execute()
    {
        if (!isCached)
            base.Execute();
        else
            Answer();
    }

    protected override void ProcessResponse(OperationResponse response)
    {
        StoreInCache((Dictionary<string, Hashtable>)response.Parameters[1]);
        Answer();
    }

    void Answer()
    {
        TResult result = CachedResult();
        var answer = _answer as IServiceAnswer<TResult>;
        if (answer != null && answer.succeed != null)
            answer.succeed(result);
    }
}

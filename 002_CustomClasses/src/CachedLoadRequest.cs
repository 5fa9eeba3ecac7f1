using System;
using Svelto.Tasks;

/// <summary>
/// A cached load that is also a task: it completes each time it has answered.
/// </summary>
abstract class CachedLoadRequest<TResult> : CachedRequest<TResult>, IAbstractTask
{
    Action<bool> _onComplete;

    public bool isDone { get; private set; }
    public float progress { get; private set; }

    protected CachedLoadRequest(Enum errorCode) : base(errorCode) { }

    public IAbstractTask OnComplete(Action<bool> action)
    {
        _onComplete += action;
        return this;
    }

    protected override void Answer()
    {
        base.Answer();

        isDone = true;
        progress = 1f;
        if (_onComplete != null)
            _onComplete(true);
    }
}

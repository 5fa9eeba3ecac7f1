using System;

namespace Svelto.ServiceLayer
{
    public interface IServiceAnswer : IServiceFailedAnswer
    {
        Action succeed { get; }
    }

    public interface IServiceAnswer<TResult> : IServiceFailedAnswer
    {
        Action<TResult> succeed { get; }
    }
}

namespace Svelto.ServiceLayer
{
    public interface IServiceRequest
    {
        void Execute();
    }

    /// <summary>
    /// A request that takes one value before it executes; the request factory passes it.
    /// </summary>
    public interface IServiceRequest<TDependency>
    {
        void Inject(TDependency dependency);
    }
}

namespace Svelto.ServiceLayer
{
    public interface IServiceRequestFactory
    {
        TRequest Create<TRequest>();

        /// <summary>
        /// Creates the request and injects the dependency into it.
        /// </summary>
        TRequest Create<TRequest, TDependency>(TDependency dependency);
    }
}

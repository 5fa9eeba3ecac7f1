using Svelto.Tasks;
using Svelto.ServiceLayer;

internal interface ILoadCubeCatalogRequest : IServiceRequest, IAnswerOnComplete<LoadCubeCatalogResult>, IAbstractTask
{
}

using Svelto.ServiceLayer;

internal interface ILoadGalaxyCashEntryPointRequest : IServiceRequest, IAnswerOnComplete<GalaxyCashEntryPointTable>
{
}

using Svelto.ServiceLayer;

internal interface IBuyGalaxyCashRequest : IServiceRequest, IServiceRequest<GalaxyCashShopItem>, IAnswerOnFail
{
}

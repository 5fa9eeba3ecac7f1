using Svelto.ServiceLayer;

internal interface IBuyGalaxyCashRequestWithSteam : IServiceRequest, IServiceRequest<GalaxyCashShopItem>, IAnswerOnComplete<BuyGalaxyCashAnswer>
{
}

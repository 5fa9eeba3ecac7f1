/*
 * Maps each of nine load-request interfaces, such as tech tree layout, cube catalog and tier data,
 * to the concrete request the factory builds. All mappings are registered once, in the
 * constructor, through the inherited AddRelation.
 */
using Svelto.ServiceLayer;

internal class S3WebStorageRequestFactory : WebStorageRequestFactory
{
    public S3WebStorageRequestFactory()
    {
        AddRelation<ILoadTechTreeLayoutRequest, GetTechTreeLayoutRequest>();
        AddRelation<ILoadCubeListRequest, GetCubeListRequest>();
        AddRelation<ILoadGalaxyCashEntryPointRequest, GetGalaxyCashPricePointsRequest>();
        AddRelation<ILoadPlayerLevelDataRequest, GetPlayerLevelDataRequest>();
        AddRelation<ILoadCubeCatalogRequest, GetCubeCatalogRequest>();
        AddRelation<ILoadIncomeScalesPremiumFactorRequest, GetIncomeScalesPremiumDataRequest>();
        AddRelation<ILoadIncomeScalesSellDataRequest, GetIncomeScalesSellDataRequest>();
        AddRelation<ILoadSpecialItemListRequest, GetSpecialItemListRequest>();
        AddRelation<ILoadTierDataRequest, GetTierDataRequest>();
    }
}

using Svelto.ServiceLayer;

internal interface ILoadRobotShopItemListRequest : IServiceRequest, IAnswerOnComplete<LoadRobotShopItemListRequestResponse>
{
}

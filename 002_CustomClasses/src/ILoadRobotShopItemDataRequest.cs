using Svelto.ServiceLayer;

internal interface ILoadRobotShopItemDataRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete<LoadRobotShopItemDataRequestResponse>
{
}

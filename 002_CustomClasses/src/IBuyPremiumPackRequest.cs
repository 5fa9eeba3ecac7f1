using Svelto.ServiceLayer;

internal interface IBuyPremiumPackRequest : IServiceRequest, IServiceRequest<uint>, IAnswerOnComplete<PremiumPurchaseResponse>
{
}

using Svelto.ServiceLayer;

internal interface ILoadPremiumPackDataRequest : IServiceRequest, IAnswerOnComplete<PremiumInfoResponse>
{
}

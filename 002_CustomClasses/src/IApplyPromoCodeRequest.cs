using Svelto.ServiceLayer;

internal interface IApplyPromoCodeRequest : IServiceRequest, IServiceRequest<string>, IAnswerOnComplete
{
}

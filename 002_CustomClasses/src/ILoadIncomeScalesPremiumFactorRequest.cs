using Svelto.ServiceLayer;

internal interface ILoadIncomeScalesPremiumFactorRequest : IServiceRequest, IAnswerOnComplete<IncomeScalesPremiumFactorResponse>
{
}

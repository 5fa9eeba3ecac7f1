using Svelto.ServiceLayer;

internal interface ILoadIncomeScalesSellDataRequest : IServiceRequest, IAnswerOnComplete<IncomeScalesSellDataResponse>
{
}

using Svelto.ServiceLayer;

internal interface IReportLoseRequest : IServiceRequest, IServiceRequest<ReportLoseDependency>, IAnswerOnComplete
{
}

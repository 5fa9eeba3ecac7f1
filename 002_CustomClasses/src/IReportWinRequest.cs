using Svelto.ServiceLayer;

internal interface IReportWinRequest : IServiceRequest, IAnswerOnComplete<uint>
{
}

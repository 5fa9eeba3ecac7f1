using Svelto.ServiceLayer;

internal interface IRecordEnterGameRequest : IServiceRequest, IServiceRequest<RecordEnterGameRequestDependency>, IAnswerOnComplete<bool>
{
}

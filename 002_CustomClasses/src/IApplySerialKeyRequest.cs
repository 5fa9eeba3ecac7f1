using Svelto.ServiceLayer;

internal interface IApplySerialKeyRequest : IServiceRequest, IServiceRequest<string>, IAnswerOnComplete<ApplySerialKeyAnswer>
{
}

using Svelto.ServiceLayer;

internal interface ISaveUserOptionsRequest : IServiceRequest, IServiceRequest<UserOptionsData>, IAnswerOnComplete
{
}

using Svelto.ServiceLayer;

internal interface ISaveHintProgressRequest : IServiceRequest, IServiceRequest<byte[]>
{
}

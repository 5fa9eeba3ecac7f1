using Svelto.ServiceLayer;

/// <summary>
/// The bool asks for a fresh read instead of the cached balance.
/// </summary>
internal interface ILoadWalletRequest : IServiceRequest, IServiceRequest<bool>, IAnswerOnComplete<uint[]>
{
}

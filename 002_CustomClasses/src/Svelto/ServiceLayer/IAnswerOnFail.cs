namespace Svelto.ServiceLayer
{
    /// <summary>
    /// A request that reports only its failures.
    /// </summary>
    public interface IAnswerOnFail
    {
        IServiceRequest SetAnswer(IServiceFailedAnswer answer);
    }
}

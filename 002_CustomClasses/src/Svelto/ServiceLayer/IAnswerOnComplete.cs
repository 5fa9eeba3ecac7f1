namespace Svelto.ServiceLayer
{
    public interface IAnswerOnComplete
    {
        IServiceRequest SetAnswer(IServiceAnswer answer);
    }

    public interface IAnswerOnComplete<TResult>
    {
        IServiceRequest SetAnswer(IServiceAnswer<TResult> answer);
    }
}

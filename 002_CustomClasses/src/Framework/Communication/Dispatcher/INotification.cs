namespace Framework.Communication.Dispatcher
{
    /// <summary>
    /// What a dispatcher peer notifies its listeners with.
    /// </summary>
    public interface INotification
    {
    }
}

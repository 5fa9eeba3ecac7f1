namespace Svelto.ServiceLayer
{
    public interface IServiceEventWrapper
    {
        void AddServiceEventListener(IServiceEventListener listener);
        void RemoveServiceEventListener(IServiceEventListener listener);
    }
}

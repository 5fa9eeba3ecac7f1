namespace Svelto.ServiceLayer
{
    /// <summary>
    /// Marks a listener of events a service pushes.
    /// </summary>
    public interface IServiceEventListener
    {
    }
}

namespace Framework.ES
{
    /// <summary>
    /// Marks an object the system root hands to the engines that accept its type.
    /// </summary>
    public interface IComponent
    {
    }
}

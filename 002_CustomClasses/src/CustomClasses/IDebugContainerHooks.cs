namespace CustomClasses
{
    /// <summary>
    /// Marks container hooks that may be swapped for debugging.
    /// </summary>
    interface IDebugContainerHooks
    {
    }
}

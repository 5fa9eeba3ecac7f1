namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Silent custom replay exception that gets caught without a log in ReplayManager
    /// </summary>
    internal class ReplaySilentEventException : ReplayException
    {
        /// <summary>
        /// The empty message marks this exception as one that carries no text.
        /// </summary>
        public ReplaySilentEventException() : base(string.Empty)
        { }
    }
}

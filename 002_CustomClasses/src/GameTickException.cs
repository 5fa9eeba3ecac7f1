/*
 * Exception type that carries a message and wraps the exception that caused it.
 */
using System;

#pragma warning disable 1591

public class GameTickException : Exception
{
    /// <summary>
    /// The constructor is internal, so only this assembly can create it, though any caller can
    /// catch it.
    /// </summary>
    internal GameTickException(string message, Exception innerException) : base (message, innerException)
    {
    }
}

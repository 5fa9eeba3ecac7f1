/*
 * An exception type that only passes its message to the base Exception.
 */
using System;

internal class TechTreeLayoutException : Exception
{
    public TechTreeLayoutException(string message) : base(message) { }
}

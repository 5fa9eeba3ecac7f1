/*
 * Exception whose message is prefixed with the shared error code and a colon.
 */
using System;

internal class EACException : Exception
{
    public EACException(string message) : base(string.Concat(CODE_ERROR, ": ", message))
    {
    }

    public static string CODE_ERROR = "Error code 1717";
}

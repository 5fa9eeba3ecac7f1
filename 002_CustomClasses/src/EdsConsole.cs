/*
 * Debug-only hooks for network stats. With Conditional("DEBUG"), calls to them are dropped
 * entirely when DEBUG is undefined; the bodies are empty.
 */
using System.Diagnostics;

public static class EdsConsole
{
    [Conditional("DEBUG")]
    public static void ResetData()
    {
    }

    [Conditional("DEBUG")]
    public static void AddBytesSent(int byteSize)
    {
    }

    [Conditional("DEBUG")]
    public static void AddBytesReceived(int byteSize)
    {
    }

    [Conditional("DEBUG")]
    public static void Print(string line)
    {
    }
}

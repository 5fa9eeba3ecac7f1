/*
 * Declares static warning and error logging entry points, marked Conditional("DEBUG"), next to
 * log4net-typed logger, appender and layout fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Exception = System.Exception;
using System.Diagnostics;

internal static class RemoteLogger
{
    private static ILog _log;
    private static UdpAppender _appender;
    private static PatternLayout _layout;
    private static bool _running;

    static RemoteLogger()
    {
    }

    /// <summary>
    /// With Conditional("DEBUG"), every call to these methods, including evaluation of its
    /// arguments, is left out of builds where DEBUG is not defined.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Warn(string message, string details, string trace, Dictionary<string, string> data)
    {
    }

    [Conditional("DEBUG")]
    public static void Error(string message, string details, string trace = null, Dictionary<string, string> data = null)
    {
    }

    [Conditional("DEBUG")]
    public static void Error(Exception e)
    {
    }

}

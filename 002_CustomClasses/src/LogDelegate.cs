/*
 * Callback shape taking a log message, its stack trace and a Unity LogType.
 */
using UnityEngine;

public delegate void LogDelegate(string condition, string stackTrace, LogType type);

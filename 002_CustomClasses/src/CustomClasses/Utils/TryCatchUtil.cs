/*
 * Runs an action, skipping a null one, and keeps any exception it throws from reaching the caller:
 * the first overload logs it, the second hands it to the callback.
 */
using System;
using Utility;
using Console = Utility.Console;

namespace CustomClasses.Utils
{
    public static class TryCatchUtil
    {
        public static void Invoke(Action action)
        {
            try
            {
                if (action != null)
                    action();
            }
            catch (Exception exception)
            {
                Console.LogError(exception);
            }
        }

        public static void Invoke(Action action, Action<Exception> onError)
        {
            try
            {
                if (action != null)
                    action();
            }
            catch (Exception exception)
            {
                // With no callback the exception is silently swallowed.
                if (onError != null)
                    onError(exception);
            }
        }
    }
}

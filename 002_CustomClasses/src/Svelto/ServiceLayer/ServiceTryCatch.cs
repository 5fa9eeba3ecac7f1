/*
 * Runs an action and passes any exception to the optional failed callback; succeeded is called
 * only when nothing was thrown.
 */
using System;

namespace Svelto.ServiceLayer
{
    public static class ServiceTryCatch
    {
        public static void TryCatch(this object obj, Action action, Action succeeded, Action<Exception> failed)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if(failed != null) failed(e);
                return;
            }

            // This runs outside the try, so exceptions from succeeded propagate to the caller.
            succeeded();
        }
    }
}

/*
 * Creates social event listeners bound to a callback that takes zero, one or two arguments. The
 * new() constraint lets an implementation construct the handler type itself, and each Handler type
 * must match the callback's argument types.
 */
using System;

namespace SocialServiceLayer
{
    interface ISocialEventHandlerFactory
    {
        Handler Create<Handler, CallBackArg>(Action<CallBackArg> callBack) where Handler: SocialEventListener<CallBackArg>, new();
        Handler Create<Handler, CallBackArg1, CallbackArg2>(Action<CallBackArg1, CallbackArg2> callBack) where Handler : SocialEventListener<CallBackArg1, CallbackArg2>, new();
        Handler Create<Handler>(Action callBack) where Handler : SocialEventListener, new();
    }
}

using System;

namespace SocialServiceLayer
{
    class SocialEventHandlerFactory : ISocialEventHandlerFactory
    {
        public Handler Create<Handler, CallBackArg>(Action<CallBackArg> callBack) where Handler : SocialEventListener<CallBackArg>, new()
        {
            var handler = new Handler();
            handler.SetCallBack(callBack);
            return handler;
        }

        public Handler Create<Handler, CallBackArg1, CallbackArg2>(Action<CallBackArg1, CallbackArg2> callBack) where Handler : SocialEventListener<CallBackArg1, CallbackArg2>, new()
        {
            var handler = new Handler();
            handler.SetCallBack(callBack);
            return handler;
        }

        public Handler Create<Handler>(Action callBack) where Handler : SocialEventListener, new()
        {
            var handler = new Handler();
            handler.SetCallBack(callBack);
            return handler;
        }
    }
}

/*
 * Holds one callback, and subclasses call Invoke to pass event data to it, so SetCallBack must
 * come first.
 */
using System;
using Svelto.ServiceLayer;

namespace LobbyServiceLayer
{
    class LobbyEventListener<T> : IServiceEventListener
    {
        private Action<T> _onEvent;

        public void SetCallBack(Action<T> callBack)
        {
            _onEvent = callBack;
        }

        protected void Invoke(T data)
        {
           _onEvent(data);
        }
    }
}

using System;

namespace SocialServiceLayer
{
    abstract class SocialEventListener<T> : PhotonEventListener
    {
        Action<T> _onEvent;

        public override int EventCode
        {
            get { return (byte)SocialEventCode; }
        }

        public abstract SocialEventCode SocialEventCode { get; }

        public void SetCallBack(Action<T> callBack)
        {
            _onEvent = callBack;
        }

        protected void Invoke(T data)
        {
            _onEvent.Invoke(data);
        }
    }
}

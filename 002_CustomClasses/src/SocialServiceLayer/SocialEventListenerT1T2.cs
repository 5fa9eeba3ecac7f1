using System;

namespace SocialServiceLayer
{
    abstract class SocialEventListener<T1, T2> : PhotonEventListener
    {
        Action<T1, T2> _onEvent;

        public override int EventCode
        {
            get { return (byte)SocialEventCode; }
        }

        public abstract SocialEventCode SocialEventCode { get; }

        public void SetCallBack(Action<T1, T2> callBack)
        {
            _onEvent = callBack;
        }

        protected void Invoke(T1 data1, T2 data2)
        {
            _onEvent.Invoke(data1, data2);
        }
    }
}

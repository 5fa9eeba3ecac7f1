using System;
using Framework.Tick;
using UnityEngine;


namespace CustomClasses
{
    /// <summary>
    /// Copies a followed transform's position (not its rotation) in the late tick, after other
    /// updates have moved the target.
    /// </summary>
    internal class TransformFollower : MonoBehaviour, ILateTickable
    {
        Transform T; // For cached store
        Transform _followedT;
        Func<Transform> _function;

        internal Transform FollowedTransform
        {
            get { return _followedT; }
        }


        void OnEnable()
        {
            TickBehaviour.Instance.AddLate(this);
        }

        void OnDisable()
        {
            TickBehaviour.Instance.RemoveLate(this);
        }

        void Awake()
        {
            // T is assigned in Awake, so LateTick must not run before Awake.
            T = transform;
        }

        public void SetFollowedTransform(Transform t)
        {
            _followedT = t;
            // Clearing the function stops LateTick from replacing this fixed target.
            _function = null;
        }

        public void SetFollowedTransformFunc(Func<Transform> func)
        {
            _function = func;
            if (func != null)
                _followedT = func();
            else
                _followedT = null;
        }

        public void LateTick(float deltaSec)
        {
            if (_function != null)
            {
                // The function is re-evaluated every late tick, so the target can change or become
                // null between frames.
                _followedT = _function();
            }
            
            // A Unity null check, so a destroyed target is skipped and the object stays at its
            // last position.
            if (_followedT != null)
            {
                T.position = _followedT.position;
            }
        }
    }
}

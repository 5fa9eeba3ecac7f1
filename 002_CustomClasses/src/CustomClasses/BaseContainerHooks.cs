/*
 * Container hook base whose interface-to-implementation lookup leaves the given implementation
 * type unchanged unless overridden.
 */
using System;
using CustomClasses.SveltoExt;
using UnityEngine;

namespace CustomClasses
{
    class BaseContainerHooks : IContainerHooks, IDebugContainerHooks
    {
        public virtual void GetHookForInterfaceType(Type interfacingType, ref Type implementationType)
        {
        }
    }
}

/*
 * Switches fusion shields on and off per team. As an engine it collects IFusionShieldActivatable
 * components through Add and Remove. After injection it registers with the shields observer, which
 * calls SetShieldEnabled with a team id and a flag, and the registration ends when the framework
 * is destroyed.
 */
using System;
using System.Collections.Generic;
using Framework.ES;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
    sealed class FusionShieldActivator : IWaitForFrameworkDestruction, IEngine, IInitialize
    {
        [Inject(true)]
        internal FusionShieldsObserver shieldsObserver { private get; set; }
        [Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        public void OnDependenciesInjected()
        {
            shieldsObserver.RegisterShieldEnabled(SetShieldEnabled);
        }
        
        public void OnFrameworkDestroyed()
        {
            shieldsObserver.UnregisterShieldEnabled(SetShieldEnabled);
        }

        void SetShieldEnabled(int teamId, bool enabled)
        {
            // Every collected shield whose teamId matches is switched, so a team with several
            // shields has all of them toggled together.
            for (int i = 0; i < _fusionShields.Count; i++)
            {
                if (_fusionShields[i].teamId == teamId)
                {
                    _fusionShields[i].EnableShield(enabled);
                }
            }
        }



        List<IFusionShieldActivatable> _fusionShields = new List<IFusionShieldActivatable>();

        /// <summary>
        /// Declares the component type this engine wants delivered to Add and Remove.
        /// </summary>
        public Type[] AcceptedComponents()
        {
            return new Type[] 
            {
                typeof (IFusionShieldActivatable)
            };
        }

        public void Add(Framework.ES.IComponent obj)
        {
            _fusionShields.Add(obj as IFusionShieldActivatable);
        }

        public void Remove(Framework.ES.IComponent obj)
        {
            _fusionShields.Remove(obj as IFusionShieldActivatable);
        }
    }
}

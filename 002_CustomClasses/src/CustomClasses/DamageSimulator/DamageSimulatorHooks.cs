/*
 * Redirects container bindings for the damage simulator. The weapon engine interface resolves to
 * WeaponEngineMock, and the sun flare and battle score screen controllers resolve to null. Mapped
 * types are overridden first, and the base hooks still run afterwards.
 */
using Simulation;
using System;
using System.Collections.Generic;
using CustomClasses.UI;

namespace CustomClasses.DamageSimulator
{
    class DamageSimulatorHooks : BaseContainerHooks
    {
        private readonly Dictionary<Type, Type> _hookDict;

        public DamageSimulatorHooks()
        {
            _hookDict = new Dictionary<Type, Type>
            {
                { typeof(IWeaponEngine), typeof(WeaponEngineMock) },
                { typeof(SimulationSunFlareController), null },
                { typeof(BattleScoreScreenController), null }
            };
        }

        public override void GetHookForInterfaceType(Type interfaceType, ref Type implementationType)
        {
            if (_hookDict.TryGetValue(interfaceType, out var hook))
                implementationType = hook;

            base.GetHookForInterfaceType(interfaceType, ref implementationType);
        }
    }
}

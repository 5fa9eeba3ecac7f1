/*
 * Creates a cubes manager of a type chosen at runtime and hooks it into the systems that need it.
 * An instance implementing IComponent is added to the entity system context, and one implementing
 * IOverclockable is added to the overclocker effects manager, possibly both. The two overloads
 * differ only in whether constructor arguments are passed.
 */
using System;
using Framework.ES;
using Svelto.IoC;

namespace Simulation
{
    sealed class FunctionalCubesManagerFactory
    {
        [Inject(true)]
        public IEntitySystemContext systemContext { private get; set; }

        [Inject(true)]
        public OverclockerEffectsManager overclockEffectsManager { private get; set; }

        public object BuildManagerForLocalPlayer(Type cubesManagerType, params object[] constructorParams)
        {
            // Activator picks the constructor that matches these arguments and throws
            // MissingMethodException when none does.
            var cubesManager = Activator.CreateInstance(cubesManagerType, constructorParams);
            var canBeRegisteredToSystemContext = cubesManager as IComponent;
            if (canBeRegisteredToSystemContext != null)
            {
                systemContext.AddComponent(canBeRegisteredToSystemContext);
            }
            var overclockable = cubesManager as IOverclockable;
            if (overclockable != null)
            {
                overclockEffectsManager.AddComponent(overclockable);
            }
            // The result comes back as object, so callers cast it to the manager type they asked
            // for.
            return cubesManager;
        }

        public object BuildManagerForLocalPlayer(Type cubesManagerType)
        {
            var cubesManager = Activator.CreateInstance(cubesManagerType);
            var canBeRegisteredToSystemContext = cubesManager as IComponent;
            if (canBeRegisteredToSystemContext != null)
            {
                systemContext.AddComponent(canBeRegisteredToSystemContext);
            }
            var overclockable = cubesManager as IOverclockable;
            if (overclockable != null)
            {
                overclockEffectsManager.AddComponent(overclockable);
            }
            return cubesManager;
        }
    }
}

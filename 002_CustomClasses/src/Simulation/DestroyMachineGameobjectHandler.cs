/*
 * Tears down the scene object of another player's machine once the destruction reporter announces
 * that machine destroyed. The handler subscribes when its dependencies are injected and
 * unsubscribes when the framework is destroyed. In between, each event looks up the root of that
 * player's active machine, detaches and hides the marked components beneath it, and only then
 * destroys the root.
 */
using System;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Simulation
{
    sealed class DestroyMachineGameobjectHandler : IWaitForFrameworkDestruction, IInitialize, IDeParentBeforeMachineObjectDestroy
	{
        [Inject(true)] internal DestructionReporter reporter { private get; set; }
        [Inject(true)] internal MachineRootContainer rootContainer { private get; set; }
        [Inject(true)] internal CustomClasses.Simulation.MachinesContainer machinesContainer { private get; set; }
        [Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

	    public void OnDependenciesInjected()
	    {
	        reporter.OnMachineDestroyed += HandleOnMachineDestroyed;
        }

	    public void OnFrameworkDestroyed()
	    {
	        reporter.OnMachineDestroyed -= HandleOnMachineDestroyed;
	    }
        
        void HandleOnMachineDestroyed(int playerId)
        {
            // The local player's own machine is left alone; only other players' roots are
            // destroyed here.
            if (!playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                var root = rootContainer.GetMachineRoot(TargetType.Player, playerId, machinesContainer.GetActiveMachineId(TargetType.Player, playerId));
                // Detaching has to come before Destroy, because Unity destroys a root's whole
                // hierarchy along with it.
                OnBeforeDestroy(root);
                Object.Destroy(root);
            }
        }

        private void OnBeforeDestroy(GameObject machineRoot)
        {
            //De-parent and hide all objects that are still trying to rigidly follow that machine, otherwise they might create errors if they exist after the destroyed machine.
            var children = machineRoot.GetComponentsInChildren<MonoBehaviour>(true);
            // The true passed to GetComponentsInChildren above makes inactive children part of
            // this loop as well.
            foreach (var child in children)
            {
                if (child is IDeParentBeforeMachineObjectDestroy)
                {
                    // Each child gets its own try block, so a failing child is logged and the
                    // remaining children are still detached.
                    try
                    {
                        child.transform.SetParent(null);
                        child.gameObject.SetActive(false);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
}
}

/*
 * Each tick checks for a fresh press of P and, on it, asks the injected respawner to cure player
 * cubes with arguments 0 and 0.
 */
using UnityEngine;
using Svelto.IoC;
using Framework.ES;
using Simulation;

namespace CustomClasses.DamageSimulator
{
    class DamageSimulatorHealer : Framework.Tick.ITickable
    {
        [Inject(true)] private MachineRespawner respawner { get; set; }



        public void Tick(float deltaSec)
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                respawner.CurePlayerCubes(0, 0);
            }



        }
    }
}

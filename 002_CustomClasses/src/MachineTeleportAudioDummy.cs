/*
 * An IMachineTeleportAudio whose methods all do nothing; PlayAudio's enumerator ends on its first
 * step, so a coroutine running it finishes at once.
 */
using System.Collections;
using UnityEngine;

sealed internal class MachineTeleportAudioDummy : IMachineTeleportAudio
{
    public IEnumerator PlayAudio(float initialWait, bool entireMachine, int numCubes, GameObject target)
    {
        yield break;
    }

    public void PlayDamagedCubeAudio(GameObject target)
    {
    }

    public void PlayExplodeRobotSound(GameObject target)
    {
    }
}

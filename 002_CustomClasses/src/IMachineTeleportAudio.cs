/*
 * Returns teleport audio as an IEnumerator that starts after an initial wait, and plays
 * damaged-cube and explosion sounds on a GameObject.
 */
using System.Collections;
using UnityEngine;

public interface IMachineTeleportAudio
{
    IEnumerator PlayAudio(float initialWait, bool entireMachine, int numCubes, GameObject target);
    void PlayDamagedCubeAudio(GameObject target);
    void PlayExplodeRobotSound(GameObject target);
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a robot's teleport and destruction sounds through Fabric on the given object: one
/// teleport sound for a whole robot, one per batch of cubes for a partial teleport.
/// </summary>
sealed internal class MachineTeleportAudioFabric : IMachineTeleportAudio
{
    const string CUBES_TELEPORT = "Cubes_Teleport";
    const string DAMAGED_CUBE = "Cube_Damaged";
    const string ROBOT_EXPLODE = "Robot_Explode";
    const int CUBES_PER_SOUND = 10;
    const float SECONDS_BETWEEN_SOUNDS = 0.1f;

    public IEnumerator PlayAudio(float initialWait, bool entireMachine, int numCubes, GameObject target)
    {
        if (initialWait > 0f)
            yield return WaitCache.GetWait(initialWait);

        if (entireMachine)
        {
            Post(AudioFabricEvent.Name(AudioFabricGameEvents.TransitionTeleFrom), target);
            yield break;
        }

        // Example: 25 cubes play three sounds, 0.1 s apart.
        for (int played = 0; played < numCubes; played += CUBES_PER_SOUND)
        {
            Post(CUBES_TELEPORT, target);
            yield return WaitCache.GetWait(SECONDS_BETWEEN_SOUNDS);
        }
    }

    public void PlayDamagedCubeAudio(GameObject target)
    {
        Post(DAMAGED_CUBE, target);
    }

    public void PlayExplodeRobotSound(GameObject target)
    {
        Post(ROBOT_EXPLODE, target);
    }

    static void Post(string eventName, GameObject target)
    {
        Fabric.EventManager.Instance.PostEvent(eventName, Fabric.EventAction.PlaySound, null, target);
    }
}

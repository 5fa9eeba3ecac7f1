/*
 * Runs as a world-switch step with the priority set in its field and no fade. It hides the child
 * cube and disables its launcher. Unless a replay is playing back, it then eases the child camera
 * onto the chair from chairTracker over Duration. If no chair is found, it logs an error and the
 * camera stays where it is.
 */
using UnityEngine;
using Simulation;
using Holoville.HOTween;
using Mothership;
using CustomClasses.ReplaySystem;
using Utility;
using Svelto.IoC;
using Framework.ES;


public sealed class TransictionToCockpit : MonoBehaviour, IComponent, IRunOnWorldSwitching
{
    public int priority = 2;
    public float transitionTime;

    [Inject(true)]
    internal ChairTracker chairTracker
    {
        private get;
        set;
    }

    public bool FadeIn
    {
        get { return false; }
    }

    public int Priority
    {
        get { return priority; }
    }

    public float Duration
    {
        // Scaled by the config multiplier, e.g. transitionTime 2 and multiplier 1.5 give a 3
        // second tween.
        get { return transitionTime * Config.Current.Misc.WorldTransitionTimeMult; }
    }

    public void Execute(bool isWorkshop)
    {
        TransitionIntoCockpit();
    }
    
    void TransitionIntoCockpit()
    {
        Console.SystemLog("TransitionIntoCockpit. ReplayManager.Status: " + ReplayManager.Status);

        CubeInstance cube = GetComponentInChildren<CubeInstance>();
        CubeLauncher cubeLauncher = GetComponentInChildren<CubeLauncher>();
        // The cube is hidden and the launcher disabled before the playback check, so this also
        // happens during replays.
        cube.gameObject.SetActive(false);
        cubeLauncher.enabled = false;

        if (ReplayManager.Status == ReplayStatus.Playback) // Theatre should not move the camera, as we're not necessarily in a cockpit, and the next transition will move the camera anyway.
        {
            return;
        }

        Transform chairPos = chairTracker.GetChair();
        if (chairPos != null)
        {
            Camera camera = GetComponentInChildren<Camera>();

            Vector3 endPos = chairPos.position;
            // Raised 0.2 units along the chair's own up axis so the camera sits above the seat
            // point.
            endPos += chairPos.up * 0.2f;
            Quaternion endRot = chairPos.rotation;

             // Slowly move and tilt the camera towards the pilot's eyes
            HOTween.To(camera.transform, Duration, new TweenParms().Prop("position", endPos).Ease(EaseType.EaseInOutSine));
            // Both tweens share Duration and easing, so position and rotation finish together.
            HOTween.To(camera.transform, Duration, new TweenParms().Prop("rotation", endRot).Ease(EaseType.EaseInOutSine));
        }
        else
        {
            Console.LogError("TransitionIntoCockpit found no chair");
        }
    }
}

/*
 * Plays a clip on world switching and stretches its reported duration by the configured transition
 * multiplier, slowing each shared clip asset only once across all instances.
 */
using System.Collections.Generic;
using Framework.ES;
using UnityEngine;

public sealed class WorldSwitchAnimation : MonoBehaviour, IComponent, IRunOnWorldSwitching
{
    public bool fadeIn;

    public AnimationClip clip;

    public bool FadeIn { get { return fadeIn; } }

    public int Priority { get { return priority; } }
    /// <summary>
    /// A clip of 2 s with a multiplier of 1.5 reports 3 s; without a clip the duration is 0.
    /// </summary>
    public float Duration { get { if (clip != null) { return clip.length * Config.Current.Misc.WorldTransitionTimeMult; } else { return 0f; } } }

    public int priority = 2;

    private static readonly HashSet<AnimationClip> slowedClips = new HashSet<AnimationClip>();

    void Awake()
    {
        if (clip != null)
        {
            // Changes the shared clip asset, so its frame rate is divided only once for all
            // instances using it.
            if (slowedClips.Add(clip))
            {
                clip.frameRate /= Config.Current.Misc.WorldTransitionTimeMult;
            }
        }
    }

    public void Execute(bool isWorkshop)
    {
        // this != null uses Unity's destroyed-object check, so a destroyed component does nothing.
        if(this != null && animation != null && clip != null)
        {
            animation.Play(clip.name);
        }
    }    
}

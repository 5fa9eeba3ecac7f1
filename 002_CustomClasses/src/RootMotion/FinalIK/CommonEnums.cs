/*
 * Two serializable enums: the four limb chains and the nine effectors of a full-body biped, each
 * numbered from zero in declaration order.
 */
using System;

namespace RootMotion.FinalIK
{
    [Serializable]
    public enum FullBodyBipedChain
    {
        LeftArm,
        RightArm,
        LeftLeg,
        RightLeg
    }

    [Serializable]
    public enum FullBodyBipedEffector
    {
        Body,
        LeftShoulder,
        RightShoulder,
        LeftThigh,
        RightThigh,
        LeftHand,
        RightHand,
        LeftFoot,
        RightFoot
    }
}

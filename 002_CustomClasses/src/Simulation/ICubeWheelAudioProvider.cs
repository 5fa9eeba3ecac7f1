/*
 * Wheel state read for audio: the cube object, a motorized flag, level, load, max RPM and spin,
 * plus a separate RPM source.
 */
using UnityEngine;

namespace Simulation
{
    interface ICubeWheelAudioProvider
    {
        GameObject CubeGameObject { get; }
        bool IsMotorized { get; }
        int GetLevel();
        float GetLoad();
        float GetMaxRPM();
        float GetWheelSpin();
    }

    interface IWheelRpmProvider
    {
        float RPM { get; }
    }
}

/*
 * Plays track audio for a machine whose movement is not driven here. It finds the tracks under the
 * root and, if any exist, registers for frame ticks and forwards each one to an audio manager.
 */
using Framework.Tick;
using UnityEngine;

public class TankTrackRemoteManager : ITickable
{
    private TankTrackAudioManager _audioManager;
    private Rigidbody _rigidbody;

    public void InitialiseMachineTankTracks(Rigidbody machineRoot, ITicker ticker)
    {
        var tracks = machineRoot.GetComponentsInChildren<CubeTankTrack>();
        if (tracks.Length == 0)
            return;

        ticker.Add(this);
        _rigidbody = machineRoot;
        _audioManager = new TankTrackAudioManager(_rigidbody, tracks);
    }

    #region Ticks
    public void Tick(float deltaTime)
    {
        // Skipped while the rigidbody is destroyed or inactive.
        if (_rigidbody == null || !_rigidbody.gameObject.activeInHierarchy)
            return;

        _audioManager.Tick(deltaTime);
    }
    #endregion
}

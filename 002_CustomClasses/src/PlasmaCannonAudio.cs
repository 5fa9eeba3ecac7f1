/*
 * Plays the plasma cannon's fire, explosion and charge sounds through Fabric. After injection, a
 * coroutine loops forever. At the end of each frame it plays the fire sounds queued since the last
 * pass, then steps the charge countdown, raising the charge loop's pitch as it fills and switching
 * to the finished sound when it empties. PlayChargeSound starts that countdown. A spectate-target
 * change, or the destruction of the player whose id matches the spectate target, cuts the charge
 * audio short.
 */
using Fabric;
using Svelto.IoC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PlasmaCannonAudio : IInitialize
{
    [Inject(true)] private Simulation.SpectateTarget spectateTarget { get; set; }
    [Inject(true)] private DestructionReporter destructionReporter { get; set; }

    private class FireSound
    {
        public int level;
        public string sound;
        public GameObject go;

        public FireSound(int lev, string s, GameObject g)
        {
            level = lev;
            sound = s;
            go = g;
        }
    }

    /// <summary>
    /// Fire sounds waiting for the next end-of-frame pass, keyed by a combined player and level
    /// key, so at most one sound per player and level plays each frame.
    /// </summary>
    private Dictionary<int, FireSound> _fireSound = new Dictionary<int, FireSound>();

    private class ChargeSound
    {
        public string chargeSound;
        public string finishedSound;
        public bool playing = false;

        private float _chargeTime;
        private float _chargeRemaining;

        public float charge
        {
            get
            {
                // Fraction of the charge time still left: 1 right after construction, falling to 0
                // and below as UpdateChargeTime subtracts frame time.
                return _chargeRemaining / _chargeTime;
            }
        }

        public ChargeSound(string charge, string finished, float chargeTime)
        {
            chargeSound = charge;
            finishedSound = finished;
            _chargeTime = chargeTime;
            _chargeRemaining = chargeTime;
            playing = true;
        }

        public void UpdateChargeTime(float deltaTime)
        {
            _chargeRemaining -= deltaTime;
        }
    }

    ChargeSound _chargeSound;
    float chargePitchBase = .8f;
    float chargePitchScale = .5f;
    float chargeVolumeBase = 1;
    float chargeVolumeScale = 0; // no volume scale
    float _chargeSoundLastPlayedTime;
    /// <summary>
    /// True while the charge loop is playing; it stops PlayChargeSound from restarting the loop and
    /// is cleared when the charge finishes or is interrupted.
    /// </summary>
    bool _charging;

    public void OnDependenciesInjected()
    {
        TaskRunner.Instance.Run(PlayTicker());
        spectateTarget.spectateTargetChanged += SpectateTargetChanged;
        destructionReporter.OnMachineDestroyed += OnMachineDestroyed;
    }

    private void OnMachineDestroyed(int playerId)
    {
        if ((int)spectateTarget == playerId)
            InterruptChargeAudio();
    }

    private void SpectateTargetChanged(int targetId)
    {
        InterruptChargeAudio();
    }

    IEnumerator PlayTicker()
    {
        while (true)
        {
            // Waiting for the end of the frame lets every PlayFireSound call made during the frame
            // be collected before they are played together.
            yield return WaitCache.WaitForEndOfFrame();

            if (_fireSound.Count > 0)
            {
                foreach (KeyValuePair<int, FireSound> entry in _fireSound)
                {
                    Fabric.EventManager.Instance.PostEvent(entry.Value.sound, EventAction.PlaySound, null, entry.Value.go);

                    // Level 11 fire sounds play at pitch 0.9, and all other levels at 1.
                    if (entry.Value.level == 11)
                        Fabric.EventManager.Instance.PostEvent(entry.Value.sound, EventAction.SetPitch, .9f, entry.Value.go);
                    else
                        Fabric.EventManager.Instance.PostEvent(entry.Value.sound, EventAction.SetPitch, 1f, entry.Value.go);
                }

                _fireSound.Clear();
            }

            if (_chargeSound != null)
            {
                _chargeSound.UpdateChargeTime(Time.deltaTime);

                if (_chargeSound.charge > 0)
                {
                    // chargeAmount rises from 0 to 1 as charge drains; halfway through, pitch is
                    // 0.8 + 0.5 * 0.5 = 1.05, and volume stays 1 because its scale is 0.
                    float chargeAmount = 1 - _chargeSound.charge;
                    float pitch = chargePitchBase + (chargeAmount * chargePitchScale);
                    float volume = chargeVolumeBase + (chargeAmount * chargeVolumeScale);
                    Fabric.EventManager.Instance.PostEvent(_chargeSound.chargeSound, EventAction.SetPitch, pitch, null);
                    Fabric.EventManager.Instance.PostEvent(_chargeSound.chargeSound, EventAction.SetVolume, volume, null);
                }
                else if (_chargeSound.playing == true)
                {
                    Fabric.EventManager.Instance.PostEvent(_chargeSound.chargeSound, EventAction.StopSound, null, null);
                    Fabric.EventManager.Instance.PostEvent(_chargeSound.finishedSound, EventAction.PlaySound, null, null);
                    Fabric.EventManager.Instance.PostEvent(_chargeSound.finishedSound, EventAction.SetVolume, 1f, null);
                    _chargeSound.playing = false;
                    _charging = false;
                }
            }
        }
    }

    private void InterruptChargeAudio()
    {
        // Does nothing if no charge is running, so a charge that has already finished keeps its
        // finished sound.
        if (_chargeSound != null && _chargeSound.playing)
        {
            Fabric.EventManager.Instance.PostEvent(_chargeSound.chargeSound, EventAction.StopSound, null, null);
            Fabric.EventManager.Instance.PostEvent(_chargeSound.finishedSound, EventAction.StopSound, null, null);
            _chargeSound.playing = false;
            _charging = false;
        }
    }

    public void PlayFireSound(int playerId, int level, string sound, GameObject go)
    {
        int combinedKey = LookupKey.GetCombinedKeyPlayer(playerId, level);
        // A later request for the same player and level within the same frame is dropped, not
        // replaced.
        if (!_fireSound.ContainsKey(combinedKey))
        {
            _fireSound[combinedKey] = new FireSound(level, sound, go);
        }
    }

    public void PlayExplosionSound(string sound, GameObject src, float minPitch = 1, float maxPitch = 1)
    {
        Fabric.EventManager.Instance.PostEvent(sound, EventAction.PlaySound, null, src);
        Fabric.EventManager.Instance.PostEvent(sound, EventAction.SetPitch, Random.Range(minPitch, maxPitch), src);
    }

    public void PlayChargeSound(float chargeTime, string chargeSound, string finishedSound)
    {
        // This was put in because if you had a burn at the end, the weapon gets uncharged but it plays right before the burn is triggered.
        if (_chargeSoundLastPlayedTime + .34f < TimeC.timeSinceLevelLoad)
        {
            _chargeSoundLastPlayedTime = TimeC.timeSinceLevelLoad;
            // Stops a finished sound that may still be playing from the previous charge before the
            // new one begins.
            Fabric.EventManager.Instance.PostEvent(finishedSound, EventAction.StopSound, null, null);

			if (!_charging)
			{
                Fabric.EventManager.Instance.PostEvent(chargeSound, EventAction.PlaySound, null, null);
                _charging = true;
            }
			// The countdown is chargeTime minus 0.016666668, floored at 0.018333334, so the
			// divisor in charge is never zero: chargeTime 1 gives 0.983333332, and chargeTime 0
			// gives 0.018333334. Replacing _chargeSound restarts the countdown.
			_chargeSound = new ChargeSound(chargeSound, finishedSound, Mathf.Max(0.018333334f, chargeTime - 0.016666668f));
		}
    }
}

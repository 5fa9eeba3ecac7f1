using System;
using Svelto.Context;
using UnityEngine;

/// <summary>
/// Blocks leaving the planet for a cooldown after the battle starts. Listeners hear when the
/// cooldown starts and ends and when a teleport attempt starts and ends.
/// </summary>
internal sealed class TeleportCooldownController : ITeleportCooldownController, IWaitForFrameworkInitialization
{
    const float COOLDOWN_TIME = 10f;

    public event Action OnCooldownRestart = delegate { };
    public event Action OnTeleportAttemptStart = delegate { };
    public event Action OnTeleportAttemptEnd = delegate { };
    public event Action OnCooldownDeactivated = delegate { };

    float _cooldownEnd;
    bool _cooldownActive;

    public void OnFrameworkInitialized()
    {
        RestartCooldown();
    }

    public float GetCooldownTime()
    {
        return Mathf.Max(0f, _cooldownEnd - Time.time);
    }

    public bool TeleportIsAllowed()
    {
        if (_cooldownActive && GetCooldownTime() <= 0f)
        {
            _cooldownActive = false;
            OnCooldownDeactivated();
        }
        return !_cooldownActive;
    }

    public void TeleportAttemptStarted()
    {
        OnTeleportAttemptStart();
    }

    public void TeleportAttemptEnded()
    {
        OnTeleportAttemptEnd();
    }

    void RestartCooldown()
    {
        _cooldownEnd = Time.time + COOLDOWN_TIME;
        _cooldownActive = true;
        OnCooldownRestart();
    }
}

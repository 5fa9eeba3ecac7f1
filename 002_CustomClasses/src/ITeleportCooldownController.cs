/*
 * Reports the cooldown time and whether teleporting is allowed, takes attempt start and end calls,
 * and raises four cooldown and attempt events.
 */
using System;

public interface ITeleportCooldownController
{
    event Action OnCooldownRestart;
    event Action OnTeleportAttemptStart;
    event Action OnTeleportAttemptEnd;
    event Action OnCooldownDeactivated;

    float GetCooldownTime();
    bool TeleportIsAllowed();
    void TeleportAttemptStarted();
    void TeleportAttemptEnded();
}

/*
 * Turns the time since a player was last attacked into a healing multiplier: 0.45 below 0.2, 0.5
 * until 5, rising to 1 at 10, then adding up to 1 more between 15 and 25.
 */
using UnityEngine;
using Svelto.IoC;
using CustomClasses;

internal class CritHealContainer
{
    internal const float MULT_FS = 0.625f;
    internal const float MULT_RZ = 0.625f;

    [Inject(runOnHeavyThread: true)]
    private PlayerAttackedTimeContainer _attackedTimeContainer { get; set; }

    public float GetMultiplier(int playerId)
    {
        float timeLastAttacked = _attackedTimeContainer.GetTimePassedSincePlayerWasAttacked(playerId);

        // Max CH, wait a bit before increasing healing over time
        if (timeLastAttacked < 0.2f)
            return 0.45f;

        float multTill30 = Mathf.Clamp(0.5f + (timeLastAttacked - 5f) / (10f - 5f) * (1f - 0.5f), 0.5f, 1f);
        float multAfter30 = Mathf.Clamp01((timeLastAttacked - 15f) / (25f - 15f));

        // For example, 20 gives 1 + 0.5 = 1.5.
        return multTill30 + multAfter30;
    }
}

/// <summary>
/// Blink info
/// </summary>
public class BlinkData
{
    public readonly bool active;
    public readonly float forceMultiplier;
    public readonly float cooldownTime;
    public readonly float chargeTime;

    internal BlinkData(bool active, float forceMult, float cooldownTime, float chargeTime)
    {
        this.active = active;
        this.forceMultiplier = forceMult;
        this.cooldownTime = cooldownTime;
        this.chargeTime = chargeTime;
    }
}

using UnityEngine;

/// <summary>
/// A team base's fusion shield and reactor: shows the shield, keeps the reactor animation speed and
/// marks the reactor exploded when the base falls.
/// </summary>
public sealed class FusionShieldController : MonoBehaviour
{
    public GameObject shield;
    public GameObject explodedReactor;

    internal int team;

    float _animSpeedMultiplier = 1f;

    public void EnableShield(bool enable)
    {
        shield.SetActive(enable);
    }

    public void SetAnimSpeedMult(float multiplier)
    {
        _animSpeedMultiplier = multiplier;
    }

    public void SetReactorExploded()
    {
        explodedReactor.SetActive(true);
    }
}

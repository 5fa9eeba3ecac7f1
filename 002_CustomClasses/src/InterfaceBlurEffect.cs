using UnityEngine;

/// <summary>
/// Blurs the scene behind a full-screen GUI screen by switching its blur image effects on and off.
/// </summary>
public sealed class InterfaceBlurEffect : MonoBehaviour
{
    public Behaviour[] blurEffects = new Behaviour[0];

    public void EnableEffects(bool enable)
    {
        for (int i = 0; i < blurEffects.Length; i++)
        {
            if (blurEffects[i] != null)
                blurEffects[i].enabled = enable;
        }
    }
}

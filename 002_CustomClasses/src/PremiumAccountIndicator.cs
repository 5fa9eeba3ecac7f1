/*
 * Shows the player's account type and remaining premium time in two coloured labels. Start shows a
 * placeholder, listens for subscription activation to refresh at once, and starts a coroutine that
 * refreshes after one second and then every thirty seconds, with no exit from its loop. OnDestroy
 * removes the activation listener.
 */
using System;
using System.Collections;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Handles premium status via MotherShip upper right HUD
/// </summary>
public sealed class PremiumAccountIndicator : MonoBehaviour
{
    public UILabel accountType;
    public UILabel accountTime;
    public Color premmiumTitleColor;
    public Color premmiumTimeColor;
    public Color standartTitleColor;
    public Color standartTimeColor;

    Animation _animation;

    [Inject(true)] internal PremiumMembership premiumMembership { private get; set; }

    void Start()
    {
        accountTime.text = "---";
        premiumMembership.onSubscriptionActivated += ForceUpdate;
        TaskRunner.Instance.Run(UpdateTimer());
    }

    void OnDestroy()
    {
        premiumMembership.onSubscriptionActivated -= ForceUpdate;
    }

    void ForceUpdate(TimeSpan t)
    {
        UpdateUI();
    }

    IEnumerator UpdateTimer()
    {
        while (true)
        {
            yield return WaitCache.GetWait(1.0f); //interval before actual premium time update
            UpdateUI();
            yield return WaitCache.GetWait(29.0f); //default wait time
        }
    }

    void UpdateUI()
    {
        // Premium
        if (premiumMembership.hasSubscription)
        {
            accountType.color = premmiumTitleColor;
            accountTime.color = premmiumTimeColor;
            accountType.text = "Premium:";

            var t = premiumMembership.GetLeftTime();
            // A day or more shows days rounded up, so 2.3 days gives "3d". Above five years, or
            // 1825 days, it shows years to one decimal, so 2190 days gives "6.0yrs".
            if (t.TotalDays >= 1.0)
            {
                double years = t.TotalDays / 365.0;
                if (years > 5.0)
                {
                    accountTime.text = years.ToString("F1") + "yrs";
                }
                else
                {
                    accountTime.text = Math.Ceiling(t.TotalDays).ToString() + "d";
                }
            }
            else if (t.Hours > 1)
            {
                accountTime.text = t.Hours.ToString() + "h";
            }
            else
            {
                accountTime.text = t.Minutes.ToString() + "m";
            }
        }
        // Standard
        else
        {
            accountType.color = standartTitleColor;
            accountTime.color = standartTimeColor;
            accountType.text = "Standard:";
            accountTime.text = "0d";
        }
    }
}

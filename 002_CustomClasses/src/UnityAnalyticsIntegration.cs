/*
 * MonoBehaviour whose only method, Start, has an empty body.
 */
using UnityEngine;

public class UnityAnalyticsIntegration : MonoBehaviour
{
    void Start()
    {
    }
}

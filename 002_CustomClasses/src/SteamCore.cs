/*
 * Pumps Steam API callbacks every fixed update and shuts the Steam API down when destroyed.
 */
using UnityEngine;

using Steamworks;

public class SteamCore : MonoBehaviour
{
    void OnDestroy()
    {
        SteamAPI.Shutdown();
    }

    void FixedUpdate()
    {
        SteamAPI.RunCallbacks();
    }
}

/*
 * Takes server-awarded RP and pairs add and remove calls for progress-loaded and progress-changed
 * float callbacks.
 */
using System;

public interface IPlayerLevelAdvancementController
{
    void ServerAwardedRP(uint points);
    void OnPlayerLevelProgressLoaded(Action<float> action);
    void OnPlayerLevelProgressChanged(Action<float> action);
    void RemovePlayerLevelProgressLoaded(Action<float> action);
    void RemovePlayerLevelProgressChanged(Action<float> action);
}

using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Parse event data for specific event codes sent through Photon
/// </summary>
abstract class PhotonEventListener
{
    public abstract int EventCode { get; }

    protected abstract void ParseData(EventData eventData);

    /// <summary>
    /// PhotonEventWrapper.AddEventListener subscribes this method under EventCode.
    /// </summary>
    public void OnEvent(EventData eventData)
    {
        ParseData(eventData);
    }
}

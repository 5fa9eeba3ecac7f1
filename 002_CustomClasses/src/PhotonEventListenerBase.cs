/*
 * Base for listeners bound to one byte event code; OnEvent hands each received event straight to
 * the subclass's ParseData.
 */
using ExitGames.Client.Photon;

abstract class PhotonEventListenerBase
{
    public abstract byte EventCode { get; }
    protected abstract void ParseData(EventData eventData);

    public void OnEvent(EventData eventData)
    {
        ParseData(eventData);
    }
}

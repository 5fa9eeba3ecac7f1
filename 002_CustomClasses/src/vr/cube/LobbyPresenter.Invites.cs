namespace vr.cube
{
    sealed partial class LobbyPresenter
    {
        private void OnInviteReceived()
        {
            Utility.Console.Log("Lobby invite received");
        }
    }
}

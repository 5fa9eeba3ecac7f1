namespace SocialServiceLayer
{
    /// <summary>
    /// The player's connection to the social service.
    /// </summary>
    sealed class SocialClient : PhotonClient
    {
        public SocialClient(string playerName)
            : base(playerName)
        {
        }

        protected override string serviceName
        {
            get { return "Social"; }
        }
    }
}

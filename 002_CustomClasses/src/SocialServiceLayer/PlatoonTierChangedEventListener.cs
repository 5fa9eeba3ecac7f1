using ExitGames.Client.Photon;

namespace SocialServiceLayer
{
    /// <summary>
    /// Hands on the platoon's new tier.
    /// </summary>
    sealed class PlatoonTierChangedEventListener : SocialEventListener<uint>
    {
        public override SocialEventCode SocialEventCode
        {
            get { return SocialEventCode.PlatoonTierChanged; }
        }

        protected override void ParseData(EventData eventData)
        {
            Invoke(System.Convert.ToUInt32(eventData.Parameters[(byte)SocialParameterCode.Tier]));
        }
    }
}

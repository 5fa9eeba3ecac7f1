using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// The widgets of one garage bay button.
    /// </summary>
    public sealed class GarageSlot : MonoBehaviour
    {
        public UIButtonBroadcasterUInt buttonBroadcaster;
        public UILabel bigLabel;
        public UILabel smallLabel;
        public UILabel bigLabelTitle;
        public UILabel smallLabelTitle;
        public UILabel robotNameLabel;
        public UILabel robotRatingLabel;
        public UILabel bigx2Label;
        public UILabel smallx2Label;
    }
}

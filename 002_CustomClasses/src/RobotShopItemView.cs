/*
 * Inspector-wired references to one shop entry's labels, thumbnails and uint-broadcasting button,
 * with no logic of its own.
 */
using UnityEngine;

public sealed class RobotShopItemView : MonoBehaviour
{
    public UILabel bigLabel;
    public UILabel smallLabel;
    public UILabel bigLabelTitle;
    public UILabel smallLabelTitle;
    public UILabel bigx2Label;
    public UILabel smallx2Label;
    public UIButtonBroadcasterUInt buttonBroadcaster;
    public UILabel robotNameLabel;
    public UILabel robotRatingLabel;
    public UISprite smallThumbnail;
    public UISprite bigThumbnail;
}

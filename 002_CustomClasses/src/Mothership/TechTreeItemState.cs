/*
 * View component carried by each state prefab of a tech-tree button. When enabled, it copies the
 * owning button's sprite, atlas, name, cost label, tier and required level into whichever of its
 * widgets exist.
 */
using CustomClasses.UI;
using UnityEngine;

namespace Mothership
{
    public class TechTreeItemState : MonoBehaviour, IDontInject
    {
        public UILabel nameLabel;

        public UISprite cubeSprite;

        public UILabel buttonLabel;

        public UILabel premiumCountdown;

        public UILabel techPointsTierView;

        public UILabel playerLevelRequired;

        public TechTreeCubeButton techTreeItem { get; set; }

        /// <summary>
        /// Static, so the authored text of the tier label on the first instance to wake becomes a
        /// prefix shared by every instance. This matters because OnEnable overwrites the label with
        /// prefix plus tier, and reading the label again later would include an old tier.
        /// </summary>
        private static string techPointsTierPrefix;

        private void Awake()
        {
            if (techPointsTierView != null)
            {
                if (techPointsTierPrefix == null)
                    techPointsTierPrefix = techPointsTierView.text;
            }
        }

        private void OnEnable()
        {
            // techTreeItem, cubeSprite and nameLabel must already be set; ChangeState assigns
            // techTreeItem before activating the prefab.
            cubeSprite.spriteName = techTreeItem.cubeSpriteName;
            // A null atlas (special items are built without one) falls back to the base cube
            // atlas. That atlas is stored back on the button, so later states reuse it.
            if (techTreeItem.uiAtlas == null) techTreeItem.uiAtlas = UIAtlasUtility.BaseCubeAtlas;
            cubeSprite.atlas = techTreeItem.uiAtlas;
            nameLabel.text = techTreeItem.cubeName;

            // The cost, tier and level widgets are optional and exist only on some state prefabs.
            if (buttonLabel != null)
            {
                buttonLabel.text = techTreeItem.buttonLabelText;
            }

            if (techPointsTierView != null)
            {
                techPointsTierView.text = techPointsTierPrefix + techTreeItem.techPointsTier;
            }

            if (playerLevelRequired != null)
            {
                playerLevelRequired.text = techTreeItem.playerLevelRequired.ToString();
            }
        }
    }
}

/*
 * Sets the weapon-class icon and the flier or ground icon for a robot class, and leaves any null
 * Image untouched. Megabots get their own icon whatever their weapon category. Other robots get
 * one sprite per listed category, fetched by name from the UI atlas. Categories that are not
 * listed get no weapon sprite.
 */
using CustomClasses;
using SpriteConverter;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI.Utils
{
    class RobotClassDisplayUtility
    {
        public static void SetDisplay(RobotClass robotClass, WeaponCategory weaponCategory, Image weaponClassIcon, Image groundIcon, Image airIcon)
        {
            var unknown = robotClass == RobotClass.unknown;

            // Weapon class
            if (weaponClassIcon != null)
            {
                // For an unknown class the weapon icon is hidden and the return ends SetDisplay.
                // The flier/ground section therefore runs for an unknown class only when
                // weaponClassIcon is null.
                weaponClassIcon.gameObject.SetActive(!unknown);
                if (unknown)
                    return;

                // The megabot check comes before the weapon category, so a megabot never gets a
                // category sprite.
                if (RobotClassUtility.IsMegabot(robotClass))
                {
                    weaponClassIcon.enabled = true;
                    weaponClassIcon.sprite = "SpotIcon_Megabot".ConvertToUnitySprite(UIAtlasUtility.UIAtlas);
                }
                else
                {
                    switch (weaponCategory)
                    {
                        case WeaponCategory.NotAWeapon:
                            weaponClassIcon.enabled = true;
                            weaponClassIcon.sprite = "SpotIcon_Scout".ConvertToUnitySprite(UIAtlasUtility.UIAtlas);
                            break;
                        case WeaponCategory.LaserCannon:
                            weaponClassIcon.enabled = true;
                            weaponClassIcon.sprite = "SpotIcon_SMG".ConvertToUnitySprite(UIAtlasUtility.UIAtlas);
                            break;
                        case WeaponCategory.PlasmaCannon:
                            weaponClassIcon.enabled = true;
                            weaponClassIcon.sprite = "SpotIcon_Plasma".ConvertToUnitySprite(UIAtlasUtility.UIAtlas);
                            break;
                        case WeaponCategory.RailGun:
                            weaponClassIcon.enabled = true;
                            weaponClassIcon.sprite = "SpotIcon_Rail".ConvertToUnitySprite(UIAtlasUtility.UIAtlas);
                            break;
                        case WeaponCategory.TeslaRam:
                            weaponClassIcon.enabled = true;
                            weaponClassIcon.sprite = "SpotIcon_Tesla".ConvertToUnitySprite(UIAtlasUtility.UIAtlas);
                            break;
                        case WeaponCategory.NanoBeam:
                            weaponClassIcon.enabled = true;
                            weaponClassIcon.sprite = "SpotIcon_Medic".ConvertToUnitySprite(UIAtlasUtility.UIAtlas);
                            break;
                        // Unlisted categories disable the Image component but leave its GameObject
                        // active, so nothing is drawn.
                        default:
                            weaponClassIcon.enabled = false;
                            break;
                    }
                }
            }

            // Flier/Ground
            bool isFlier = RobotClassUtility.IsFlier(robotClass);
            if (airIcon != null)
            {
                // For a known class, exactly one of the two movement icons is shown, chosen by
                // IsFlier.
                airIcon.gameObject.SetActive(!unknown && isFlier);
            }
            if (groundIcon != null)
            {
                groundIcon.gameObject.SetActive(!unknown && !isFlier);
            }
        }
    }
}

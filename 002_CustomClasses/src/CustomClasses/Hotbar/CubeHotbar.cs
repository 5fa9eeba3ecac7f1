/*
 * Builds a HUD hotbar of nine cube slots and nine page markers and restyles them on request. Build
 * clones the slot and page templates into the _slots and _pages arrays, centres the rows on the
 * templates, hides the templates and then hands itself to the injected controller. The internal
 * visual methods only recolour or refill these existing items by index, so Build must run before
 * any of them. Screen changes reported to OnGuiScreenChanged gate input and show or hide the
 * per-slot counts.
 */
using System;
using Svelto.IoC;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.Hotbar
{
    /// <summary>
    /// Shared tuning values for the hotbar: sound pitches, slot and page counts, and the tints the
    /// item classes below apply; the half-transparent grey icon tint marks a slot with zero cubes
    /// left.
    /// </summary>
    static class CubeHotbarData
    {
        public const float CUBE_SELECT_SOUND_PITCH = 1.5f;
        public const float CHANGE_PAGE_SOUND_PITCH = 1.35f;
        public const int SLOT_COUNT = 9;
        public const int PAGE_COUNT = 9;
        public static readonly Color Selection = new Color(1, 0.6f, 0.011f);
        public static readonly Color Selection_Text = Color.white;
        public static readonly Color NoSelection = Color.white;
        public static readonly Color NoSelection_Text = Color.black;
        public static readonly Color Slot_Selection_Text = new Color(1,0.8f,0);
        public static readonly Color Slot_NoSelection_Text = Color.white;

        public static readonly Color CubeIcon = Color.white;
        public static readonly Color CubeIconNoCubesLeft = new Color(0.75f, 0.75f, 0.75f, 0.5f);
    }

    class CubeHotbarSlot : HotbarSelectableItem
    {
        /// <summary> null if not showing cubes, otherwise a themed icon of the cube that should go here </summary>
        public Image cubeIcon;
        /// <summary> null if infinite cubes are allowed to be placed, otherwise contains the amount of cubes for that slot </summary>
        public Text amountDisplay;

        /// <summary>
        /// The base runs first so the background is tinted, then the index text colour is
        /// overwritten with the slot-specific colours; in the reverse order the base's white or
        /// black text would win.
        /// </summary>
        internal override void SetSelected(bool isSelected)
        {
            base.SetSelected(isSelected);
            if (isSelected) {
                if (amountDisplay != null) amountDisplay.color = CubeHotbarData.Slot_Selection_Text;
                if (text != null) text.color = CubeHotbarData.Slot_Selection_Text;
            }
            else {
                if (amountDisplay != null) amountDisplay.color = CubeHotbarData.Slot_NoSelection_Text;
                if (text != null) text.color = CubeHotbarData.Slot_NoSelection_Text;
            }

        }
    }
    /// <summary>
    /// Base for both pages and slots; the Unity object truth tests skip a missing or destroyed
    /// image or label.
    /// </summary>
    class HotbarSelectableItem : MonoBehaviour
    {
        /// <summary> The background image of the slot </summary>
        public Image backgroundButtonSprite;
        /// <summary> This item's index in the hotbar </summary>
        public Text text;

        /// <summary> Mark this slot as selected </summary>
        internal virtual void SetSelected(bool isSelected)
        {
            if (isSelected)
            {
                if (backgroundButtonSprite) backgroundButtonSprite.color = CubeHotbarData.Selection;
                if (text) text.color = CubeHotbarData.Selection_Text;
            }
            else
            {
                if (backgroundButtonSprite) backgroundButtonSprite.color = CubeHotbarData.NoSelection;
                if (text) text.color = CubeHotbarData.NoSelection_Text;
            }
        }
    }
    class CubeHotbar : HUDBehaviourBase, IHUDScreenChangeListener
    {
        private const int SLOT_COUNT = 9;
        private const int PAGE_COUNT = 9;

        [Inject]
        internal ICubeCatalog cubeCatalog { private get; set; }
        [Inject]
        internal CubeHotbarController controller { private get; set; }
        [Inject]
        internal HUDEngine _hud { private get; set; }

        /// <summary>
        /// These should both be disabled in the prefab, as they are used only for reference in instantiating the actual objects used.
        /// </summary>
        public HotbarSelectableItem pageTemplate;
        public CubeHotbarSlot slotTemplate;

        public float pageOffset, slotOffset;

        private HotbarSelectableItem[] _pages;
        private CubeHotbarSlot[] _slots;

        public override void Build()
        {
            _slots = new CubeHotbarSlot[SLOT_COUNT];
            _pages = new HotbarSelectableItem[PAGE_COUNT];

            // Spawn slots

            float xWidth = 0f;

            // Clones copy the template's active state, so each clone is activated explicitly.
            for (int i = 0; i < SLOT_COUNT; i++)
            {
                // Each clone sits under the template's parent, slotOffset further right per index;
                // xWidth sums to SLOT_COUNT * slotOffset for the centring pass below.
                CubeHotbarSlot slot = Instantiate(slotTemplate) as CubeHotbarSlot;
                slot.gameObject.SetActive(true);

                slot.transform.SetParent(slotTemplate.transform.parent);
                slot.transform.localPosition = slotTemplate.transform.localPosition + (Vector3.right * slotOffset * i);

                xWidth += slotOffset;

                if(slot.amountDisplay != null)
                    slot.amountDisplay.text = "";

                if(slot.cubeIcon != null)
                    slot.cubeIcon.gameObject.SetActive(false);

                slot.text.text = (i + 1).ToString();

                _slots[i] = slot;
            }

            // Shifts every slot left by half the row width plus half a step so the row centres on
            // the template: with slotOffset 10, xWidth is 90 and the shift is -40, putting slot 0
            // at -40 and slot 8 at +40.
            for (int i = 0; i < SLOT_COUNT; i++)
                _slots[i].transform.localPosition += (Vector3.left * xWidth * 0.5f) + (Vector3.right * slotOffset * 0.5f);

            // Spawn pages

            for (int i = 0; i < PAGE_COUNT; i++)
            {
                var page = Instantiate(pageTemplate) as HotbarSelectableItem;
                page.gameObject.SetActive(true);

                page.transform.SetParent(pageTemplate.transform.parent);
                // Pages use the same half-width shift but are nudged right by three quarters of a
                // slot step, so with slotOffset 10 page 0 starts 37.5 units left of the page
                // template.
                page.transform.localPosition = pageTemplate.transform.localPosition + (Vector3.right * pageOffset * i) + (Vector3.left * xWidth * 0.5f) + (Vector3.right * slotOffset * 0.75f);

                page.text.text = (i + 1).ToString();

                _pages[i] = page;
            }

            // Hidden only after every clone exists, because each clone takes its active state from
            // the template when instantiated.
            slotTemplate.gameObject.SetActive(false);
            pageTemplate.gameObject.SetActive(false);

            // Called last so the controller receives a hotbar whose arrays are already filled.
            controller.SetHotbar(this);
        }

        // HUD //

        internal bool inputAllowed = true;

        private static readonly GuiScreens[] _scrns = new GuiScreens[] { GuiScreens.None, GuiScreens.CubeSelector };
        public override GuiScreens[] ScreenWhitelist { get { return _scrns; } }
        public void OnGuiScreenChanged(GuiScreens activeScreen)
        {
            // The main HUD and the cube selector both allow input, with slot counts hidden on the
            // selector; any other screen blocks input and leaves count visibility as it was.
            switch(activeScreen)
            {
                case GuiScreens.None:
                    inputAllowed = true;
                    SetIsInInventory(false);
                    break;
                case GuiScreens.CubeSelector:
                    inputAllowed = true;
                    SetIsInInventory(true);
                    break;
                default:
                    inputAllowed = false;
                    break;
            }
        }
        private void SetIsInInventory(bool inInventoryScrn)
        {
            foreach (var slot in _slots)
                if (slot.amountDisplay)
                    slot.amountDisplay.gameObject.SetActive(!inInventoryScrn);
        }
        // Visuals //

        internal void SetActivePage(int page)
        {
            // One page is marked selected; an index outside 0 to 8 leaves all pages deselected.
            Utility.Console.Log(string.Format("Activate hotbar page: {0}", page));
            for (int i = 0; i < PAGE_COUNT; i++)
                _pages[i].SetSelected(i == page);
        }
        internal void OnSlotSelected(int slot)
        {
            for (int i = 0; i < SLOT_COUNT; i++)
                _slots[i].SetSelected(i == slot);
        }
        internal void SetCubeIcon(CubeTypeID? cubeType, int slot)
        {
            try
            {
                // Slots without an icon image ignore updates; a null cube type hides the icon,
                // otherwise the sprite comes from the cube's sprite name in the atlas resolved for
                // that cube.
                if (_slots[slot].cubeIcon == null) return;

                if (cubeType != null)
                {
                    var type = cubeCatalog.CubeTypeDataOf(cubeType.Value);
                    var atlas = UI.UIAtlasUtility.ResolveCubeAtlas(type);
                    var spriteName = type.spriteName;

                    var sprite = SpriteConverter.SpriteConvert.ConvertToUnitySprite(spriteName, atlas);

                    var img = _slots[slot].cubeIcon;
                    img.sprite = sprite;
                    img.gameObject.SetActive(true);
                }
                else
                    _slots[slot].cubeIcon.gameObject.SetActive(false);
            }
            catch (Exception e)
            {
                // A failure in lookup or sprite conversion is logged with slot and cube, and the
                // icon is hidden rather than left showing an older sprite.
                Utility.Console.LogError(string.Format("Failed to apply cube icon to hotbar slot {0}. Cube: {1}", slot, cubeType));
                Utility.Console.LogError(e);
                _slots[slot].cubeIcon.gameObject.SetActive(false);
            }
        }
        internal void SetCubeCount(int slot, uint? cubeCount)
        {
            // This early return also skips the icon tint, so slots without a count label never dim
            // their icon; a null count clears the label.
            if (_slots[slot].amountDisplay == null) return;

            if(cubeCount != null)
            {
                if (cubeCount == 0)
                {
                    if (_slots[slot].cubeIcon != null)
                        _slots[slot].cubeIcon.color = CubeHotbarData.CubeIconNoCubesLeft;
                }
                else
                {
                    if (_slots[slot].cubeIcon != null)
                        _slots[slot].cubeIcon.color = CubeHotbarData.CubeIcon;
                }

                // Counts above four digits are capped in the label: 12000 shows as >9999, while
                // 9999 shows as is.
                if (cubeCount > 9999)
                    _slots[slot].amountDisplay.text = ">9999";
                else
                    _slots[slot].amountDisplay.text = cubeCount.ToString();
            }
            else
                _slots[slot].amountDisplay.text = "";
        }
    }
}

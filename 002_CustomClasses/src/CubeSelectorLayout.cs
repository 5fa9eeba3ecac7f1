/*
 * Builds a scrollable grid of owned-cube buttons for the selected inventory category.
 * UpdateCubeButtons clears old buttons, derives columns and gaps from the screen width and walks
 * the catalog, tag-sorted types first when sorting is on; CreateLayout filters each type and
 * places a button made by CreateButton. A coroutine then sizes the slider panel from the row
 * count. Rebuilds happen on a category message, on ShowCubeSelector and on a resolution change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomClasses.Mothership;
using CustomClasses.Mothership.CubeTags;
using CustomClasses.UI;
using CustomClasses.Utils;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class CubeSelectorLayout : MonoBehaviour, IChainListener
{
    private const float MIN_SCREEN_HEIGHT = 600f;

    [Inject(true)]
    internal ICubeCatalog cubeCatalog { private get; set; }
    [Inject(true)]
    internal ICubeInventory cubeInventory { private get; set; }
    [Inject(true)]
    internal IGameObjectFactory gameObjectFactory { private get; set; }
    [Inject(true)]
    internal IMonoBehaviourFactory mbFactory { private get; set; }
    [Inject(true)]
    internal CurrentCubeSelectorCategory currentCategory { private get; set; }
    [Inject(true)]
    internal CubeTagManager cubeTagManager { private get; set; }

    public void Listen<T>(T message)
    {
        if (message is CubeCategory)
        {
            // The generic message is converted through int to reach the enum type.
            currentCategory.selectedCategory = (CubeCategory) Convert.ToInt32(message);
            UpdateCubeButtons();
        }
    }

    public GameObject cubeWidget;
    public GameObject panel; 

    public UISlider slider;

    public Vector2 cubeWidgetSize;

    public float rightBorder;
    public float leftBorder;
    public float spacing;

    public UIToggleButtonGroup toggleButtonGroup;

    public Vector3 spriteScale;
    private Vector2 _lastResolution;
    private UISliderPanelMover _panelMover;
    private UIPanel _panel;

    void Start()
    {
        // cubeWidget is the template for every button and stays hidden; ClearCubeButtons skips it.
        cubeWidget.SetActive(false);
        _panelMover = panel.GetComponent<UISliderPanelMover>();
        _panel = panel.GetComponent<UIPanel>();
    }

    public void ShowCubeSelector()
    {
        UpdateCubeButtons();
        UpdateCubeCategory();
    }

    private void UpdateCubeButtons()
    {
        ClearCubeButtons();

        var buttonsInWidth = GetButtonsInWidth();

        // num is the column, starting at -1 because CreateLayout increments before placing; num2
        // is the row, 0 first and one lower per new row.
        var num = -1;
        var num2 = 0;

        // num3 is the real gap: width left after the buttons, shared among buttonsInWidth + 1
        // gaps. Example: width 1000, borders 50 and 50, widget 100, spacing 20 give 7 columns and
        // (900 - 700) / 8 = 25.
        var num3 = Screen.width - leftBorder - rightBorder - buttonsInWidth * cubeWidgetSize.x;
        num3 /= buttonsInWidth + 1;

        // num4 centres the grid: (900 - 7 * 125) / 2 = 12.5 is added to every x.
        var num4 = (Screen.width - leftBorder - rightBorder - buttonsInWidth * (cubeWidgetSize.x + num3));
        num4 /= 2f;

        // Cleared on each rebuild because CreateLayout calls CompareAndSetFlagTags with this
        // prefix for placed buttons.
        cubeTagManager.ClearCurrentFlagTag("sort_");

        if (Config.Current.Mothership.SortInventory)
        {
            var orderedTypes = cubeTagManager.GetCubeTypeIDsWithTagSorted("sort_");

            foreach (var type in orderedTypes)
            {
                // With a hide option on, any type carrying that flag tag is skipped; with it off
                // the tag is not looked up.
                if (!Config.Current.Mothership.HideT1ToT9Chassis || cubeTagManager.GetFlagTagExact(type, "hide_t1_to_t9_chassis") == null)
                {
                    if (!Config.Current.Mothership.HideT1ToT9Weapons || cubeTagManager.GetFlagTagExact(type, "hide_t1_to_t9_weapon") == null)
                    {
                        CreateLayout(ref num, ref num2, ref num3, ref num4, ref buttonsInWidth, type);
                    }
                }
            }

            // Except drops the already placed types, so no type gets two buttons; the rest keep
            // catalog order.
            var defaultSortedTypes = cubeCatalog.cubeKeys.Except(orderedTypes);

            foreach (var type in defaultSortedTypes)
            {
                if (!Config.Current.Mothership.HideT1ToT9Chassis || cubeTagManager.GetFlagTagExact(type, "hide_t1_to_t9_chassis") == null)
                {
                    if (!Config.Current.Mothership.HideT1ToT9Weapons || cubeTagManager.GetFlagTagExact(type, "hide_t1_to_t9_weapon") == null)
                    {
                        CreateLayout(ref num, ref num2, ref num3, ref num4, ref buttonsInWidth, type);
                    }
                }
            }
        }
        else
        {
            foreach (var key in cubeCatalog.cubeKeys)
            {
                if (!Config.Current.Mothership.HideT1ToT9Chassis || cubeTagManager.GetFlagTagExact(key, "hide_t1_to_t9_chassis") == null)
                {
                    if (!Config.Current.Mothership.HideT1ToT9Weapons || cubeTagManager.GetFlagTagExact(key, "hide_t1_to_t9_weapon") == null)
                    {
                        CreateLayout(ref num, ref num2, ref num3, ref num4, ref buttonsInWidth, key);
                    }
                }
            }
        }

        TaskRunner.Instance.Run(UpdateSlider(num2, num3));

        // Recorded so Update can rebuild when the screen size changes.
        _lastResolution.x = Screen.width;
        _lastResolution.y = Screen.height;
    }

    private IEnumerator UpdateSlider(int numCellsY, float actualSpacing)
    {
        // Waits one frame, since objects passed to Destroy are only removed at the end of the
        // frame.
        yield return null;
        // Height is |num2|, the last row index, times (widget height + gap): num2 = -4, height
        // 100, gap 25 give 500.
        var num5 = Mathf.Abs(numCellsY) * (cubeWidgetSize.y + actualSpacing);

        var num7 = num5;
        if (num7 > _panel.finalClipRegion.w)
        {
            // Taller than the clip region, the mover gets the overflow plus one widget height:
            // clip 400 gives 500 + 100 - 400 = 200.
            num7 = num5 + (cubeWidgetSize.y - _panel.finalClipRegion.w);
        }

        _panelMover.panelSize.y = num7;

        slider.ForceUpdate();
    }

    private int GetButtonsInWidth()
    {
        float num = Screen.width - leftBorder - rightBorder;
        // Uses the configured spacing; a width narrower than one widget gives 0 columns.
        return (int) Mathf.Floor(num / (cubeWidgetSize.x + spacing));
    }

    private void CreateButton(Vector2 pos, CubeTypeID type)
    {
        CubeTypeData data = cubeCatalog.CubeTypeDataOf(type);
        var position = new Vector3(pos.x, pos.y, 0f);
        var gObj = gameObjectFactory.Build(cubeWidget);
        gObj.transform.parent = panel.transform;
        gObj.transform.localScale = Vector3.one;
        gObj.transform.localPosition = position;
        gObj.name = data.name;
        gObj.SetActive(true);

        var button = gObj.GetComponent<SelectorCubeButton>();
        if (button != null)
        {
            button.type = type;
            button.nameLabel.text = data.name;
            uint countLeft = 0;
            if (cubeInventory.IsCubeOwned(type))
            {
                countLeft = cubeInventory.GetCubeLeftCount(type);
            }
            button.numberOwnesLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            button.numberOwnesLabel.text = TextFormattingUtility.ToStringWithSpacing(countLeft);
            string spriteLabel = data.spriteName;
            button.cubeSprite.atlas = UIAtlasUtility.ResolveCubeAtlas(data);
            button.cubeSprite.spriteName = spriteLabel;
            // Icons not made pixel perfect are enlarged by 32 on each axis instead.
            if (CubeIconUtility.ShouldMakePixelPerfect(data.itemCodeValue))
            {
                button.cubeSprite.MakePixelPerfect();
            }
            else
            {
                button.cubeSprite.width += 32;
                button.cubeSprite.height += 32;
            }
            var scl = button.cubeSprite.transform.localScale;
            scl.x *= spriteScale.x;
            scl.y *= spriteScale.y;
            button.cubeSprite.transform.localScale = scl;
            var command = mbFactory.Build<SetCurrentCubeTypeCommand>(() => button.buttonRoot.AddComponent<SetCurrentCubeTypeCommand>());
            command.cube = type;
        }
    }

    private void ClearCubeButtons()
    {
        // Removes every panel child but the template; Destroy is deferred, so the loop is not
        // disturbed.
        foreach (var obj in panel.transform)
        {
            var transform = (Transform) obj;
            if (transform.gameObject != cubeWidget)
            {
                Destroy(transform.gameObject);
            }
        }
    }

    float _storedSliderValue;

    /// <summary>
    /// Slider position is saved on disable and restored on enable, keeping the scroll position
    /// across hide and show.
    /// </summary>
    void OnEnable()
    {
        slider.value = _storedSliderValue;
    }

    void OnDisable()
    {
        _storedSliderValue = slider.value;
    }

    private UICubeCategoryButton[] _categoryButtons;

    private void UpdateCubeCategory()
    {
        if (_categoryButtons == null)
        {
            _categoryButtons = toggleButtonGroup.GetComponentsInChildren<UICubeCategoryButton>();
        }

        for (var i = 0; i < _categoryButtons.Length; i++)
        {
            // Only the first matching button is clicked; if none matches, nothing happens.
            if (_categoryButtons[i].cubeCategory == currentCategory.selectedCategory)
            {
                var buttonBroadcaster = _categoryButtons[i].GetComponent<UIToggleButtonBroadcaster>();
                buttonBroadcaster.OnClick();
                break;
            }
        }
    }

    void Update()
    {
        // A size differing from the last rebuild rebuilds the whole grid.
        if (_lastResolution.x != Screen.width || _lastResolution.y != Screen.height)
        {
            UpdateCubeButtons();
        }
    }

    /// <summary>
    /// Only num and num2 change here; they carry column and row from one call to the next.
    /// </summary>
    private void CreateLayout(ref int num, ref int num2, ref float num3, ref float num4, ref int buttonsInWidth, CubeTypeID cubeKey)
    {
        // Inactive, unowned or other-category types get no button.
        if (!cubeCatalog.CubeTypeDataOf(cubeKey).active) { return; }

        if (!cubeInventory.IsCubeOwned(cubeKey)) { return; }

        if (cubeCatalog.CubeTypeDataOf(cubeKey).cubeData.inventoryCategory != currentCategory.selectedCategory) { return; }

        var leftCount = cubeInventory.GetCubeLeftCount(cubeKey);

        var usedCount = cubeInventory.GetCubeUsedCount(cubeKey);

        var totalCount = usedCount + leftCount;

        if (!(leftCount <= 0 && Config.Current.QoL.HideCubeButtonsInInventoryIfNoneLeft))
        {
            if (!(totalCount <= 0 && Config.Current.QoL.HideCubeButtonsInInventoryIfNoneOwned))
            {

                num++;

                // With rows organised, a false CompareAndSetFlagTags result jumps to the wrap
                // case, starting a new row.
                if (Config.Current.Mothership.OrganizeInventoryIntoRows && !cubeTagManager.CompareAndSetFlagTags(cubeKey, "sort_"))
                {
                    num = buttonsInWidth;
                }

                // With 7 columns, the 8th button gets num 7, which becomes 0 as num2 drops to -1.
                if (num == buttonsInWidth)
                {
                    num = 0;
                    num2--;
                }

                // Column 2 with width 100, gap 25 and num4 12.5 gives x = 262.5; y uses the same
                // gap vertically.
                var pos = new Vector2(num * (cubeWidgetSize.x + num3) + num4, num2 * (cubeWidgetSize.y + num3));
                CreateButton(pos, cubeKey);
            }
        }
    }
} 

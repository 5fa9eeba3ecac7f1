using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Svelto.Communication.SignalChain;
using Svelto.IoC;
using CustomClasses.Mothership.CubeTags;
using CustomClasses.UI;
using CustomClasses.Utils;

/// <summary>
/// Determines how Cubes are laid out
/// and updates the layout when settings change.
/// </summary>
public sealed class CubeDepotLayout : MonoBehaviour, IChainListener, Framework.Tick.ILateTickable {
  private const float MIN_SCREEN_HEIGHT = 600f;

  [Inject(true)]
  internal ICubeCatalog cubeCatalog { private get; set; }

  [Inject(true)]
  internal ICubeInventory cubeInventory { private get; set; }

  [Inject(true)]
  internal ICubeDepotData cubeDepotData { private get; set; }

  [Inject(true)]
  internal IGameObjectFactory gameObjectFactory { private get; set; }

  [Inject(true)]
  internal IUnlockedItemsData unlockedItemsData { private get; set; }

  [Inject(true)]
  internal CurrentCubeSelectorCategory currentCategory { private get; set; }

  [Inject(true)]
  internal CubeTagManager cubeTagManager { private get; set; }

  #region Data
  //Assigned in Editor
  public GameObject cubeWidget;
  public GameObject panel;
  public UISlider slider;
  public UIToggleButtonGroup toggleButtonGroup;
  public Vector2 cubeWidgetSize;
  public float leftBorder;
  public float rightBorder;
  public float spacing;

  //List of all Cube Buttons
  List<DepotCubeButton> _cubeButtons = new List<DepotCubeButton>();

  Vector2 _lastResolution;
  float _lastPanelSize = -100f;

  UISliderPanelMover _panelMover;
  UIPanel _panel;

  List<GameObject> _buttons = new List<GameObject>(64);
  #endregion

  #region Handle Category Changes
  public void Listen<T>(T message) {
    if (message is CubeCategory) {
      //other behaviours know what cube we have currently selected and what our category selection is
      currentCategory.selectedCategory = (CubeCategory)Convert.ToInt32(message);
      UpdateCubeButtons();
    }
    else if (message is Type && (Type)(object)message == typeof(CubeDepotMessage.UpdateMe)) {
      UpdateCubeButtons();
    }
  }

  void OnEnable() {
    //Register for late ticks
    TickBehaviour.Instance.AddLate(this);
  }

  void OnDisable() {
    TickBehaviour.Instance.RemoveLate(this);
    // Disabling the layout empties the visibility list, so LateTick touches no destroyed buttons.
    _cubeButtons.Clear();
  }
  #endregion

  void Start() {
    cubeWidget.SetActive(false);

    _panelMover = panel.GetComponent<UISliderPanelMover>();
    _panel = panel.GetComponent<UIPanel>();
  }

  #region Show depot with categories
  public void ShowCubeDepot() {
    // The loading dialog is built once and reused on later shows.
    if (_loadingScreen == null) {
      _loadingScreen = gameObjectFactory.Build(Prefabs.GenericLoadingDialog);
      _loadingScreen.name = "CubeDepotLayoutLoadingScreen";
      _loadingScreen.GetComponent<GenericLoadingScreen>().text = "LOADING CUBE DEPOT";
    }

    _loadingScreen.SetActive(true);

    ClearCubeButtons();
    UpdateCubeButtons();
    UpdateCubeCategory();

    if (_loadingScreen != null) {
      _loadingScreen.SetActive(false);
    }
  }

  [System.Obsolete]
  IEnumerator ShowCubeDepot_Task() {
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    ClearCubeButtons();
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    UpdateCubeButtons();
    UpdateCubeCategory();


    //remove loading screen
    if (_loadingScreen != null) {
      _loadingScreen.SetActive(false);
    }
  }
  #endregion
  #region Update Cube Layout
  private void UpdateCubeButtons() {
    ClearCubeButtons();
    _lastResolution.x = UnityEngine.Screen.width;
    _lastResolution.y = UnityEngine.Screen.height;

    // Layout waits for both the depot catalog and the unlocked items. If both are loaded it runs
    // at once.
    cubeDepotData.RunWhenCatalogLoaded = delegate {
      unlockedItemsData.RunWhenUnlockedItemsLoaded = delegate {
        ClearCubeButtons();
        int buttonsInWidth = GetButtonsInWidth();
        // Starts at -1 because CreateLayout increments it before placing the first button, which
        // then lands in column 0.
        int firstX = -1;
        // Rows are counted downward from 0, so it goes negative. UpdateSlider uses its absolute
        // value.
        int firstY = 0;
        // Free width after the borders and buttons, shared between buttonsInWidth + 1 gaps.
        // Example: width 1000, borders 100, 4 buttons of 150 give 300 / 5 = 60.
        float actualSpacing = UnityEngine.Screen.width - leftBorder - rightBorder - buttonsInWidth * cubeWidgetSize.x;
        actualSpacing /= (buttonsInWidth + 1);

        // Half of the width left after the buttons and their gaps centres the grid. Example above:
        // (800 - 4 * 210) / 2 = -20.
        float firstX1 = UnityEngine.Screen.width - leftBorder - rightBorder - buttonsInWidth * (cubeWidgetSize.x + actualSpacing);
        firstX1 /= (float)2f;

        //should the inventory organize itself into rows?
        //remove prior sort tags so we don't sort when we don't want to
        cubeTagManager.ClearCurrentFlagTag("sort_");

        //grab all cube keys, organizing into rows if that's the config setting
        List<CubeTypeID> cubeKeys;
        if (Config.Current.Mothership.SortInventory) {
          cubeKeys = cubeTagManager.GetCubeTypeIDsWithTagSorted("sort_");
          // Tagged cubes come first in sorted order, followed by every remaining key.
          cubeKeys.AddRange(cubeCatalog.cubeKeys.Except(cubeKeys));
        } else {
          cubeKeys = cubeCatalog.cubeKeys;
        }

        _cubeButtons.Clear();

        foreach (CubeTypeID key in cubeKeys) {

          if (!cubeCatalog.CubeTypeDataOf(key).active) {
            continue;
          }
          if (!cubeDepotData.IsCubeInDepot(key)) {
            continue;
          }

          if (cubeCatalog.CubeTypeDataOf(key).cubeData.inventoryCategory != currentCategory.selectedCategory) {
            continue;
          }

          if (!unlockedItemsData.IsCubeUnlocked(key)) {
            continue;
          }

          if (Config.Current.Mothership.HideT1ToT9Chassis && cubeTagManager.GetFlagTagExact(key, "hide_t1_to_t9_chassis") != null) {
            continue;
          }

          if (Config.Current.Mothership.HideT1ToT9Weapons && cubeTagManager.GetFlagTagExact(key, "hide_t1_to_t9_weapon") != null) {
            continue;
          }

          DepotCubeButton cubeButton = CreateLayout(ref firstX, ref firstY, ref actualSpacing, ref firstX1, ref buttonsInWidth, key);
          _cubeButtons.Add(cubeButton);
        }

        TaskRunner.Instance.Run(UpdateSlider(firstY, actualSpacing));

        // Recording the resolution stops Update from rebuilding again until the screen size
        // changes.
        _lastResolution.x = UnityEngine.Screen.width;
        _lastResolution.y = UnityEngine.Screen.height;
      };
    };
  }

  public void LateTick(float deltaSec) {
    bool changed = false;
    foreach (DepotCubeButton button in _cubeButtons) {
      var pos = button.transform.position;
      var active = button.gameObject.activeSelf;
      // Buttons are only shown near the visible area. A visibility change forces the slider to
      // refresh.
      var show = Mathf.Abs(pos.y) < 3;

      if (active != show) {
        button.Show(show);
        changed = true;
      }
    }

    if (changed) {
      slider.ForceUpdate();
    }
  }

  IEnumerator UpdateSlider(int numCellsY, float actualSpacing) {
    //Calculate the panel size so that the slider knows how long it needs to make the bar
    yield return null;

    float panelSize = Mathf.Abs(numCellsY) * (cubeWidgetSize.y + actualSpacing);
    if (panelSize > _panel.finalClipRegion.w) {
      // When the content is taller than the view, the scroll range is the content height minus the
      // view height, plus one widget height.
      panelSize += cubeWidgetSize.y - _panel.finalClipRegion.w;
    }

    _panelMover.panelSize.y = panelSize;
    slider.ForceUpdate();

    _lastPanelSize = panelSize;
  }

  int GetButtonsInWidth() {
    float widthWithoutBorders = UnityEngine.Screen.width - leftBorder - rightBorder;
    return (int)Mathf.Floor(widthWithoutBorders / (cubeWidgetSize.x + spacing));
  }
  #endregion

  /// <summary>
  /// Creates a "Button" object at the specified location
  /// Initalizes it with the cube's details
  /// </summary>
  /// <param name="pos"> 
  /// Position of the asset in local space 
  /// x is width in relation to the parent
  /// y is height in relation to the parent
  /// </param>
  /// <param name="type"> Type of the cube </param>
  /// <returns></returns>
  DepotCubeButton CreateButton(Vector2 pos, CubeTypeID type) {
    CubeTypeData cubeData = cubeCatalog.CubeTypeDataOf(type);

    Vector3 placement = new Vector3(pos.x, pos.y, 0);
    GameObject cube = gameObjectFactory.Build(cubeWidget);
    cube.transform.parent = panel.transform;
    cube.transform.localScale = Vector3.one;
    cube.transform.localPosition = placement;
    cube.name = cubeData.name;
    cube.SetActive(true);

    DepotCubeButton cubeButton = cube.GetComponent<DepotCubeButton>();
    if (cubeButton == null) {
      return null;
    }
    cubeButton.OnInstantiate();

    cubeButton.type = type;
    cubeButton.nameLabel.text = cubeData.name;

    // Get how many cubes the user has
    uint numCubesUserHas = 0;
    if (cubeInventory.IsCubeOwned(type)) {
      numCubesUserHas = cubeInventory.GetCubeLeftCount(type);
    }
    cubeButton.numberOwnesLabel.text = TextFormattingUtility.ToStringWithSpacing(numCubesUserHas);

    // Get cube cost from depot data
    Balance costDepotData = cubeDepotData.GetDepotData(type);

    //use strings because of how messy this display with the max value becomes as an int

    //write string for soft currency
    uint scCost = 0;
    if (cubeDepotData.IsCubeInDepot(type)) {
      scCost = costDepotData.softCurrency;
    }
    cubeButton.softCurrencyLabel.text = TextFormattingUtility.ToStringWithSpacing(scCost);

    //write string for hard currency
    uint hcCost = 0;
    if (cubeDepotData.IsCubeInDepot(type)) {
      hcCost = costDepotData.hardCurrency;
    }
    cubeButton.hardCurrencyLabel.text = TextFormattingUtility.ToStringWithSpacing(hcCost);

    //hide the buttons for purchases and sales that are not allowed
    if (cubeDepotData.IsCubeInDepot(type)) {
      if (IsCubeHCOnly(scCost)) {
        cubeButton.rpButton.SetActive(false);
        cubeButton.sellButton.SetActive(false);
      }

      if (costDepotData.nonPurchasableWithGC) {
        cubeButton.gcButton.SetActive(false);
      }

      if (cubeCatalog.CubeTypeDataOf(type).cubeData.category == CubeCategory.Cosmetic ||
          !costDepotData.canBeSold) {
        cubeButton.sellButton.SetActive(false);
      }
    }

    string spriteName = cubeData.spriteName;
    cubeButton.cubeSprite.atlas = UIAtlasUtility.ResolveCubeAtlas(cubeData);
    cubeButton.cubeSprite.spriteName = spriteName;

    //Make sure the sprite size doesn't change
    if (CubeIconUtility.ShouldMakePixelPerfect(cubeData.itemCodeValue)) {
      cubeButton.cubeSprite.MakePixelPerfect();
    }
    else {
      // Icons that are not made pixel perfect are enlarged by 22 pixels in each direction.
      cubeButton.cubeSprite.width += 22;
      cubeButton.cubeSprite.height += 22;
    }

    _buttons.Add(cube);

    return cubeButton;
  }

  bool IsCubeHCOnly(uint softCurrency) {
    //This code is ugly, but uint does not allow for nulls so this is being use to determine if a buyable cube is uint.MaxValue
    if (softCurrency == uint.MaxValue) {
      return true;
    }
    else {
      return false;
    }
  }

  void ClearCubeButtons() {
    //remove buttons
    foreach (GameObject obj in _buttons) {
      UnityEngine.Object.Destroy(obj.gameObject);
    }
    _buttons.Clear();
  }

  [NonSerialized]
  UICubeCategoryButton[] _categoryButtons;

  void UpdateCubeCategory() {
    if (_categoryButtons == null) {
      _categoryButtons = toggleButtonGroup.GetComponentsInChildren<UICubeCategoryButton>();
    }
    //Set the proper category
    for (int i = 0; i < _categoryButtons.Length; i++) {
      UICubeCategoryButton button = _categoryButtons[i];
      // Clicking the broadcaster of the matching category button keeps the toggle group in step
      // with the selected category.
      if (button.cubeCategory == currentCategory.selectedCategory) {
        UIToggleButtonBroadcaster broadcaster = button.GetComponent<UIToggleButtonBroadcaster>();
        broadcaster.OnClick();
        return;
      }
    }
  }

  GameObject _loadingScreen;

  #region Screen Changes
  void Update() {
    // A resolution change rebuilds the grid, because the columns and spacing depend on the screen
    // width.
    if (_lastResolution.x != UnityEngine.Screen.width || _lastResolution.y != UnityEngine.Screen.height) {
      UpdateCubeButtons();
    }
  }
  #endregion

  DepotCubeButton CreateLayout(ref int num, ref int num2, ref float num3, ref float num4, ref int buttonsInWidth, CubeTypeID cubeKey) {
    num++;
    if (Config.Current.Mothership.OrganizeInventoryIntoRows) {
      //move to next row if the cube is no longer the same as previous sorting tag
      if (!cubeTagManager.CompareAndSetFlagTags(cubeKey, "sort_")) {
        // A different sort tag from the previous cube starts a new row, because the check below
        // then wraps.
        num = buttonsInWidth; //next condition will be true
      }
    }

    // Wrapping resets the column to 0 and moves one row down.
    if (num == buttonsInWidth) {
      num = 0;
      num2--;
    }
    Vector2 placement = new Vector2(num * (cubeWidgetSize.x + num3) + num4, num2 * (cubeWidgetSize.y + num3));

    return CreateButton(placement, cubeKey);
  }
}

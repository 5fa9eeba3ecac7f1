/*
 * Drives a blurred modal screen that lists the cubes a player is missing and can push them into
 * the cube depot's cart. OnDependenciesInjected builds the screen from an asset bundle, wires the
 * view's close and open-depot callbacks and hides it, so it has to run before ShowWindow.
 * ShowWindow turns a map of cube id to missing count into element data with icons and unlocked
 * flags, asks the GUI input controller to show the screen and populates the view. The controller's
 * Show and Hide then toggle the screen object. Opening the depot shows that screen and, after two
 * end-of-frame waits, adds each entry that has an id to the cart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using Framework.ES;
using SpriteConverter;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using SpriteConvert = SpriteConverter.SpriteConvert;

namespace CustomClasses.UI.Mothership
{
    internal class MissingCubesErrorScreenController : IGUIDisplay, IComponent, IInitialize
    {
        public GuiScreens screenType
        {
            get { return GuiScreens.MissingCubesErrorScreen; }
        }

        public TopBarStyle topBarStyle
        {
            get { return TopBarStyle.OffScreen; }
        }

        public ShortCutMode shortCutMode
        {
            get { return ShortCutMode.OnlyEsc; }
        }

        public bool isScreenBlurred
        {
            get { return true; }
        }

        private bool _isShown;
        private readonly FasterList<MissingCubesElementData> _dataList = new FasterList<MissingCubesElementData>();
        private GameObject _screenGobj;
        private MissingCubesErrorScreenView _view;

        [Inject(true)]
        private IGameObjectFactory gameObjectFactory { get; set; }
        [Inject(true)]
        private ICubeCatalog cubeCatalog { get; set; }
        [Inject(true)]
        private IUnlockedItemsData unlockedItemsData { get; set; }
        [Inject(true)]
        private GUIInputController guiInput { get; set; }

        public void ShowWindow(string title, Dictionary<CubeTypeID, int> missingCubesDict)
        {
            // A missing title label is tolerated. Example: the title "Robot" becomes " // Robot".
            if (_view.titleLabel != null)
            {
                _view.titleLabel.text = FastConcatUtility.FastConcat(" // ", title);
            }
            
            // The list is reused between calls, so entries from a previous show are dropped first.
            if (_dataList.Count > 0) _dataList.Clear();
            
            // The show request goes out before the rows are built; the view is populated
            // afterwards.
            guiInput.ChangeScreenState(screenType, GuiInputType.Show);

            foreach (var kvp in missingCubesDict)
            {
                var cubeId = kvp.Key;
                var missingCount = kvp.Value;
                var cubeType = cubeCatalog.CubeTypeDataOf(cubeId);

                // An unknown id still produces an "Invalid Cube" row with a default id, no sprite
                // and true in the unlocked position.
                if (cubeType == null)
                {
                    Utility.Console.LogError(
                        $"[MissingCubesErrorScreenController] Invalid cube ID: {cubeId.ID}. MissingCount: {missingCount}");

                    _dataList.Add(new MissingCubesElementData(
                        default,
                        $"Invalid Cube",
                        missingCount,
                        null,
                        true));

                    continue;
                }

                Sprite cubeSprite;
                // If the sprite lookup fails, the error is logged and the row is still added with
                // a null sprite.
                try
                {
                    var atlas = UIAtlasUtility.ResolveCubeAtlas(cubeType);
                    cubeSprite = SpriteConvert.ConvertToUnitySprite(cubeType.spriteName, atlas);
                }
                catch (Exception ex)
                {
                    cubeSprite = null;
                    Utility.Console.LogError(ex);
                }
                
                _dataList.Add(new MissingCubesElementData(
                    cubeId,
                    cubeType.name,
                    missingCount,
                    cubeSprite,
                    unlockedItemsData.IsCubeUnlocked(cubeId)));
            }

            // The error sound plays each time the window is filled.
            _view.Populate(_dataList);
            Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIButtonError);
        }

        public void HideWindow()
        {
            guiInput.ChangeScreenState(screenType, GuiInputType.Hide);
        }

        private void OpenDepot(IEnumerable<MissingCubesElementData> missingCubeEntries)
        {
            guiInput.ChangeScreenState(GuiScreens.CubeDepot, GuiInputType.Show);
            // The cart is filled by a coroutine rather than right away, after the depot screen has
            // been requested.
            TaskRunner.Instance.Run(FillCartTask(missingCubeEntries));
        }

        private IEnumerator FillCartTask(IEnumerable<MissingCubesElementData> missingCubeEntries)
        {
            // Waits two end-of-frame points before looking up the cart listener, giving the depot
            // show request two frames to take effect.
            yield return WaitCache.WaitForEndOfFrame();
            yield return WaitCache.WaitForEndOfFrame();

            // Uses the first DepotCartListener that Unity finds in the scene.
            var cartListener = UnityEngine.Object.FindObjectOfType<DepotCartListener>();

            if (missingCubeEntries != null)
            {
                var addedAnyCubes = false;
                foreach (var cubesElementData in missingCubeEntries)
                {
                    Utility.Console.Log($"Entry: {cubesElementData.displayName}");

                    // Entries without an id are skipped. Each other entry adds its missing count,
                    // priced in CurrencyType.SC.
                    if (cubesElementData.cubeTypeId.HasValue)
                    {
                        Utility.Console.Log(
                            $"  adding: {cubesElementData.cubeTypeId.Value}x{cubesElementData.missingCount} to cart");
                        var addCartButtonData = new AddCartButtonData(cubesElementData.cubeTypeId.Value,
                            CurrencyType.SC, cubesElementData.missingCount);
                        addedAnyCubes = true;
                        cartListener.Listen(addCartButtonData);
                    }
                }

                // One basket sound plays however many entries were added.
                if (addedAnyCubes)
                {
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIAddToBasket, 1f);
                }
            }
        }

        public void OnDependenciesInjected()
        {
            _isShown = false;
            _screenGobj =
                gameObjectFactory.Build(
                    AssetBundleContainer.LoadGameObject("Editor_MissingCubesErrorScreen", "CustomUI"));
            // The first matching view is used, inactive children included.
            _view = _screenGobj.GetComponentsInChildren<MissingCubesErrorScreenView>(true)[0];
            _view.Initialize(
                HideWindow,
                OpenDepot,
                gameObjectFactory);
            // The screen starts hidden until Show runs.
            _screenGobj.SetActive(false);
        }

        #region IGUIDisplay methods

        public bool Hide()
        {
            // Hide and Show only toggle the flag and the object; IsActive reports the flag.
            _isShown = false;
            _screenGobj.SetActive(false);
            return false;
        }

        public bool IsActive()
        {
            return _isShown;
        }

        public GUIShowResult Show()
        {
            _isShown = true;
            _screenGobj.SetActive(true);
            return GUIShowResult.Showed;
        }
        #endregion
    }
}

/*
 * GUI screen for managing replays that shows or hides one root object built from the asset bundle.
 * OnDependenciesInjected builds that root through the injected factory, so Show and Hide work only
 * after injection. They toggle the object, track visibility in _isActive, and log and report
 * failure on any exception.
 */
using System;
using Framework.ES;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.ReplaySystem.GUI
{
    internal class ReplayManagerScreen : IGUIDisplay, IComponent, IInitialize
    {
        [Inject(true)] private Svelto.IoC.IGameObjectFactory goFactory { get; set; }

        private bool _isActive;
        private GameObject _screenRootGobj;

        /// <summary>
        /// Fixed screen settings: top bar off screen, only Esc as a shortcut, background blurred.
        /// </summary>
        public GuiScreens screenType { get { return GuiScreens.ReplayManagerScreen; } }
        public TopBarStyle topBarStyle { get { return TopBarStyle.OffScreen; } }
        public ShortCutMode shortCutMode { get { return ShortCutMode.OnlyEsc; } }
        public bool isScreenBlurred { get { return true; } }

        public void OnDependenciesInjected()
        {
            _isActive = false;
            _screenRootGobj = goFactory.Build(AssetBundleContainer.LoadGameObject("Monthership_ReplayManager", "ReplayUI"));
        }


        public GUIShowResult Show()
        {
            try
            {
                // _isActive changes only after SetActive returns, so a throwing call leaves the
                // tracked state as it was.
                _screenRootGobj.SetActive(true);
                _isActive = true;
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
                return GUIShowResult.NotShowed;
            }

            return GUIShowResult.Showed;
        }

        public bool Hide()
        {
            try
            {
                _screenRootGobj.SetActive(false);
                _isActive = false;
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
                return false;
            }

            return true;
        }

        public bool IsActive()
        {
            return _isActive;
        }
    }
}

/*
 * Plays the rail cannon zoom sounds when zoom mode changes. The handler is attached to the
 * injected ZoomMode's event once the framework initialises and detached on framework destruction,
 * so it is not left on the event afterwards.
 */
using Fabric;
using Svelto.IoC;
using Simulation;
using System;
using Svelto.Context;
using UnityEngine;

namespace CustomClasses
{
    sealed class ZoomModeAudio : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
    {
        [Inject]
        internal ZoomMode zoomMode { private get; set; }

        public void OnFrameworkInitialized()
        {
            Utility.Console.Log("ZoomModeAudio:OnFrameworkInitialized");
            zoomMode.OnZoomModeChange += OnZoomModeChanged;
        }
        public void OnFrameworkDestroyed()
        {
            Utility.Console.Log("ZoomModeAudio:OnFrameworkDestroyed");
            zoomMode.OnZoomModeChange -= OnZoomModeChanged;
        }

        readonly string _EventZoomIn = "RailCannonZoomIn";
        readonly string _EventZoomOut = "RailCannonZoomOut";

        private void OnZoomModeChanged(ZoomType mode, float a)
        {
            // Normal sends action 1 to the zoom-in event, then actions 0 and 5 (the latter with
            // 1.5) to the zoom-out event; Zoomed does the same with the two event names swapped,
            // and other modes post nothing.
            switch (mode)
            {
                case ZoomType.Normal:
                    Fabric.EventManager.Instance.PostEvent(_EventZoomIn, (Fabric.EventAction)1);
                    Fabric.EventManager.Instance.PostEvent(_EventZoomOut, (Fabric.EventAction)0);
                    Fabric.EventManager.Instance.PostEvent(_EventZoomOut, (Fabric.EventAction)5, 1.5f);
                    break;
                case ZoomType.Zoomed:
                    Fabric.EventManager.Instance.PostEvent(_EventZoomOut, (Fabric.EventAction)1);
                    Fabric.EventManager.Instance.PostEvent(_EventZoomIn, (Fabric.EventAction)0);
                    Fabric.EventManager.Instance.PostEvent(_EventZoomIn, (Fabric.EventAction)5, 1.5f);
                    break;
            }
        }
    }
}

/*
 * Each late tick, checks the remapped screenshot input. When it is pressed, saves a timestamped
 * PNG in a Screenshots folder next to the data folder, plays a click sound, and posts a line to
 * the battle event stream if one was injected.
 */
using Simulation;
using System;
using System.IO;
using Framework.Tick;
using UnityEngine;

namespace CustomClasses
{
    internal sealed class ScreenshotCapture : ILateTickable
    {
        [Svelto.IoC.Inject(true)]
        internal BattleEventStreamManager battleEventStream { private get; set; }

        /// <summary>
        /// Creates the folder on demand, checking every time the path is read.
        /// </summary>
        private string Path
        {
            get
            {
                string path = Application.dataPath + "/../Screenshots/";
                if (!Directory.Exists(path))
                {
                    DirectoryUtil.CreateDirectoryAndLog(path);
                }
                return path;
            }
        }

        public void LateTick(float deltaSec)
        {
            if (InputRemapper.Instance.GetButtonDown(InputActions.TAKE_SCREENSHOT))
            {
                // Millisecond precision keeps file names distinct for presses within the same
                // second.
                string screenshotName = "Screenshot_" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss-fff") + ".png";
                int resolutionMultiplier = 1;
                // The config can double the capture size through the supersize factor passed to
                // CaptureScreenshot.
                if (Config.Current.Camera.ScreenshotResolutionDoubled)
                {
                    resolutionMultiplier = 2;
                }

                Utility.Console.Log(string.Format("[{0}] capturing {1} at x{2} size", GetType().Name, screenshotName, resolutionMultiplier));
                FabricEventManagerExtension.PostEvent(Fabric.EventManager.Instance, AudioFabricGameEvents.GUIClick);
                if(battleEventStream!=null)
                    battleEventStream.AddLine("Captured [f5c542]" + screenshotName, 4f);

                Application.CaptureScreenshot(Path + screenshotName, resolutionMultiplier);
            }
        }
    }
}

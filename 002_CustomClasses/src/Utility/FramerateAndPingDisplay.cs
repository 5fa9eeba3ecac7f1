/*
 * Draws an FPS counter on screen with Unity's immediate-mode GUI, and in Simulation a ping readout
 * beside it. LateTick stores each frame's rate in a 16-slot buffer and rebuilds the averaged FPS
 * string whenever the buffer wraps while visible. It also repositions the label when the screen
 * size changes. DrawGUI only paints what LateTick prepared. The factory picks the ping variant
 * when the game is in Simulation and a NetworkManagerRiptide instance exists.
 */
using CustomClasses.Networking;
using CustomClasses.UI;

namespace Utility
{
    using UnityEngine;

	public static class FramerateDisplayFactory
	{
		public static FramerateDisplay ResolveAndCreate()
		{
            if (WorldSwitching.GetGameState() == GameState.Simulation && CustomClasses.Networking.NetworkManagerRiptide.Instance != null)
                return new FramerateAndPingDisplay();

            return new FramerateDisplay();
        }
    }

	public class FramerateAndPingDisplay : FramerateDisplay
	{
        string GetDisplayPing()
        {
            NetworkManagerRiptide networkManager = NetworkManagerRiptide.Instance;
            string color = "ff0000";
            string pingStr = "???";

            if (networkManager != null && networkManager.Client != null && networkManager.Client.IsConnected)
            {
                // A negative SmoothRTT leaves the "???" text in red.
                short ping = networkManager.Client.SmoothRTT;

                if (ping >= 0)
                {
                    // Shows 33 less than the measured RTT, clamped to 0..999, while the colour
                    // uses the raw value. An RTT of 120 displays 87 in white, 200 shows yellow and
                    // 300 shows red.
                    int clampedPing = Mathf.Clamp(ping - 33, 0, 999);
                   
                    pingStr = clampedPing.ToStringWithSpacing();

                    if (ping <= 150)
                        color = "ffffff";
                    else if (ping <= 250)
                        color = "fff000";
                } 
            }

            string result = "<b><color=#" + color + ">" + pingStr + "</color></b> <color=#ededed>MS</color>";

            return result;
        }

        public override void DrawGUI()
        {
			if (_isVisible)
			{
                // Uses the width recorded by LateTick, placing the ping 120 px from the right
                // edge, left of the FPS label at 50 px. Before the first LateTick that width is 0.
                Rect pingRect = new Rect(_prevScreenWidth - 120, 1, 40f, 30f);
                GUI.Label(pingRect, GetDisplayPing(), _style);

                base.DrawGUI();
            }
        }
    }

	public class FramerateDisplay : IDrawGUI, Framework.ES.IComponent, Framework.Tick.ILateTickable
	{
		protected static GUIStyle	_style;

		/// <summary>
		/// Static, so all instances share one buffer and each constructor replaces it.
		/// </summary>
		protected static float[] _frameTimes;

		int _counter = 0;

		protected Rect	_rect;
		protected string _strFPS;

		protected int _prevScreenWidth = 0;
		protected int _prevScreenHeight = 0;

		protected bool _isVisible;

		const int NUM_AVG_FRAMES = 16;

		public FramerateDisplay()
		{
			if (_style == null)
			{
				_style = new GUIStyle();
				_style.alignment = TextAnchor.UpperRight;
				_style.font = Fonts.LoadFont("ParaType - Magistral Book");
				_style.fontSize = 13;
			}

		    _frameTimes = new float[NUM_AVG_FRAMES];
		    for (var i = 0; i < NUM_AVG_FRAMES; i++)
		        _frameTimes[i] = Time.unscaledDeltaTime;

			// Starting halfway makes the first recalculation happen after 8 ticks instead of 16.
			_counter = NUM_AVG_FRAMES / 2;

			RecalculateAvgFPS();
		}

		public virtual void DrawGUI()
		{
			if (_isVisible)
			{
                GUI.Label(_rect, _strFPS, _style);
			}
		}

		public static string GetDisplayFPS(int fps)
		{
			// Below 30 shows red, 30 to 44 orange, and 45 and above light grey.
			if (fps < 30) return string.Format("<b><color=#ff0000>{0}</color></b>", fps);
			if (fps < 45) return string.Format("<b><color=#fc6203>{0}</color></b>", fps);

			return string.Format("<b><color=#ededed>{0}</color></b>", fps);
		}

        private void RecalculateAvgFPS()
        {
            float sum = 0f;
            for (int i = 0; i < NUM_AVG_FRAMES; i++)
                sum += _frameTimes[i];

            // Averages the 16 stored rates and rounds the result. Sixteen frames at 60 give "60"
            // in light grey, followed by the FPS label.
            _strFPS = FastConcatUtility.FastConcat(GetDisplayFPS(Mathf.RoundToInt(sum / NUM_AVG_FRAMES)), " <color=#ededed>FPS</color>");
        }

        public void LateTick(float dT)
		{

			// The UI toggle is read every tick, and the averaged string is rebuilt only while
			// visible.
			_isVisible = ToggleUIController.UIEnabled;

			if (Screen.width != _prevScreenWidth || Screen.height != _prevScreenHeight)
			{
				// Recomputed only when the screen size changes: a 40x30 box 50 px from the right
				// edge, whose top edge is moved 38 px lower in the Mothership.
				_rect = new Rect(Screen.width - 50, 1, 40f, 30f);
                if (WorldSwitching.GetGameState() == GameState.Mothership)
                    _rect.yMin += 38f;


                _prevScreenWidth = Screen.width;
				_prevScreenHeight = Screen.height;
			}

			// Stores this frame's rate, not its duration: a 0.02 s frame stores 50.
			_frameTimes[_counter] = 1f / Time.unscaledDeltaTime;
			_counter++;

			if (_counter >= NUM_AVG_FRAMES)
			{
				_counter = 0;

				if (_isVisible)
				{
					RecalculateAvgFPS();
				}
			}
		}

		public static bool ShouldBeShownInGame()
		{
			return Config.Current.HUDSettings.ShowFPS;
		}
	}
}

// Stands in for the Unity engine API: input devices, the screen and the machine (the player presses keys, mouse buttons and buttons by name; the mouse stays still).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		Plus = 43,
		Minus = 45,
		Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Equals = 61,
		P = 112,
		KeypadMinus = 269,
		KeypadPlus = 270,
		RightShift = 303,
		LeftShift = 304,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308
	}

	public static class Input
	{
		static readonly Dictionary<string, (int from, int to)> pressed = new Dictionary<string, (int from, int to)>();

		public static Vector3 mousePosition => Vector3.zero;
		public static Vector2 mouseScrollDelta => Vector2.zero;
		public static bool anyKeyDown => pressed.Values.Any(p => p.from == Time.frameCount);

		// A key (its KeyCode name) or a button (its name) goes down in the next frame, is held for the frames given and is up again in the one after.
		public static void Press(string name, int frames = 1) => pressed[name] = (Time.frameCount + 1, Time.frameCount + frames);

		public static bool GetKey(KeyCode key) => GetButton(key.ToString());
		public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
		// A mouse button is pressed as its KeyCode name (Mouse0 the left button).
		public static bool GetMouseButton(int button) => GetButton("Mouse" + button);
		public static bool GetMouseButtonDown(int button) => GetButtonDown("Mouse" + button);
		public static bool GetMouseButtonUp(int button) => GetButtonUp("Mouse" + button);
		public static bool GetButton(string buttonName) => pressed.TryGetValue(buttonName, out var p) && p.from <= Time.frameCount && Time.frameCount <= p.to;
		public static bool GetButtonDown(string buttonName) => pressed.TryGetValue(buttonName, out var p) && p.from == Time.frameCount;
		public static bool GetButtonUp(string buttonName) => pressed.TryGetValue(buttonName, out var p) && p.to + 1 == Time.frameCount;
		// An axis given as a button (e.g. "Fire 1") is full while it is held.
		public static float GetAxis(string axisName) => GetButton(axisName) ? 1f : 0f;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static string processorType => Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
		public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
	}
}

// Stand-in for the Unity engine (UnityEngine): Input (state set by the host, edges per frame), KeyCode, Touch, Screen, SleepTimeout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 s_MousePosition;
		static bool s_MouseHeldPending;
		static bool s_MouseHeld, s_MouseDown, s_MouseUp;
		static readonly HashSet<KeyCode> s_KeysPending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();

		// ---- host setters (not Unity API) ----

		/// <summary>Mouse state for the next frame; down/up edges are computed when the frame starts.</summary>
		public static void SetMouse(Vector3 screenPosition, bool buttonHeld)
		{
			s_MousePosition = screenPosition;
			s_MouseHeldPending = buttonHeld;
		}

		/// <summary>Key state for the next frame; down/up edges are computed when the frame starts.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held) s_KeysPending.Add(key);
			else s_KeysPending.Remove(key);
		}

		internal static void BeginFrame()
		{
			s_MouseDown = s_MouseHeldPending && !s_MouseHeld;
			s_MouseUp = !s_MouseHeldPending && s_MouseHeld;
			s_MouseHeld = s_MouseHeldPending;

			s_KeysDown.Clear();
			s_KeysUp.Clear();
			foreach (KeyCode k in s_KeysPending)
				if (!s_Keys.Contains(k)) s_KeysDown.Add(k);
			foreach (KeyCode k in s_Keys)
				if (!s_KeysPending.Contains(k)) s_KeysUp.Add(k);
			s_Keys.Clear();
			s_Keys.UnionWith(s_KeysPending);
		}

		internal static void Reset()
		{
			s_MousePosition = Vector3.zero;
			s_MouseHeldPending = s_MouseHeld = s_MouseDown = s_MouseUp = false;
			s_KeysPending.Clear();
			s_Keys.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
		}

		// ---- Unity API ----

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		/// <summary>
		/// Scroll always reads zero here; Unity reports the wheel movement of the current frame.
		/// </summary>
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static bool mousePresent { get { return true; } }

		/// <summary>
		/// Only button 0 is tracked, so buttons 1 and 2 always read false; Unity reports the right
		/// and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }

		/// <summary>
		/// Only Mouse0 follows the mouse; Mouse1 and Mouse2 change only through SetKey, while Unity
		/// ties them to the right and middle buttons.
		/// </summary>
		static bool IsMouseKey(KeyCode key) { return key == KeyCode.Mouse0; }

		public static bool GetKey(KeyCode key) { return IsMouseKey(key) ? s_MouseHeld : s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return IsMouseKey(key) ? s_MouseDown : s_KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return IsMouseKey(key) ? s_MouseUp : s_KeysUp.Contains(key); }

		public static bool anyKey { get { return s_Keys.Count > 0 || s_MouseHeld; } }
		public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_MouseDown; } }
		/// <summary>
		/// Always empty; Unity returns the characters typed this frame.
		/// </summary>
		public static string inputString { get { return ""; } }

		/// <summary>
		/// Every axis reads 0 whatever the name, unlike Unity, which throws an ArgumentException
		/// for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }

		/// <summary>No touches: the mouse is the gesture.</summary>
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool touchSupported { get { return false; } }
		public static bool multiTouchEnabled { get; set; }
		public static bool simulateMouseWithTouches { get; set; }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static Vector3 acceleration { get { return Vector3.zero; } }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	/// <summary>Screen size in pixels; set by the host (default 1080 x 1920, portrait).</summary>
	public static class Screen
	{
		const int DefaultWidth = 1080, DefaultHeight = 1920;

		/// <summary>
		/// Settable here; in Unity Screen.width and height are read-only.
		/// </summary>
		public static int width { get; set; } = DefaultWidth;
		public static int height { get; set; } = DefaultHeight;
		public static float dpi { get; set; } = 440f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool fullScreen { get; set; } = true;
		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }

		internal static void Reset()
		{
			width = DefaultWidth;
			height = DefaultHeight;
			sleepTimeout = SleepTimeout.SystemSetting;
			orientation = ScreenOrientation.Portrait;
		}
	}
}

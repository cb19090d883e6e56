// Engine stand-in (UnityEngine): Input (one pointer, keys, tilt) set by the host; Touch, TouchPhase, KeyCode. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static Vector3 pos, framePos, lastFramePos;
		static bool held, frameHeld, pressed, released, down, up;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>(), keysReleased = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		// ---- host side: the state the next frame sees. A press and release between two frames still counts.
		public static void SetPointer(Vector3 position, bool isHeld)
		{
			pos = position;
			if (isHeld && !held) pressed = true;
			if (!isHeld && held) released = true;
			held = isHeld;
		}
		public static void SetPointer(float x, float y, bool isHeld) { SetPointer(new Vector3(x, y, 0f), isHeld); }
		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld && keys.Add(key)) keysPressed.Add(key);
			if (!isHeld && keys.Remove(key)) keysReleased.Add(key);
		}
		public static void PressKey(KeyCode key) { SetKey(key, true); }
		public static void ReleaseKey(KeyCode key) { SetKey(key, false); }
		public static void SetAcceleration(Vector3 a) { acceleration = a; }

		// ---- script side
		public static bool mousePresent { get; set; } = true;
		public static Vector3 mousePosition { get { return framePos; } }
		public static Vector3 acceleration { get; private set; }
		public static bool GetMouseButton(int button) { return button == 0 && frameHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static int touchCount { get { return frameHeld || up ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			Vector3 d = framePos - lastFramePos;
			return new Touch {
				position = new Vector2(framePos.x, framePos.y), deltaPosition = new Vector2(d.x, d.y), deltaTime = Time.unscaledDeltaTime, tapCount = 1,
				phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : d.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary };
		}
		public static bool anyKey { get { return frameKeys.Count > 0 || frameHeld; } }
		public static bool GetKey(KeyCode key) { return frameKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		internal static void BeginFrame()
		{
			lastFramePos = framePos; framePos = pos;
			frameHeld = held; down = pressed; up = released; pressed = released = false;
			frameKeys.Clear(); frameKeys.UnionWith(keys);
			keysDown.Clear(); keysDown.UnionWith(keysPressed); keysPressed.Clear();
			keysUp.Clear(); keysUp.UnionWith(keysReleased); keysReleased.Clear();
		}
		internal static void Reset()
		{
			pos = framePos = lastFramePos = Vector3.zero; acceleration = Vector3.zero; mousePresent = true;
			held = frameHeld = pressed = released = down = up = false;
			keys.Clear(); keysPressed.Clear(); keysReleased.Clear(); frameKeys.Clear(); keysDown.Clear(); keysUp.Clear();
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}
}

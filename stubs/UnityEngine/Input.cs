// Engine stand-in (UnityEngine): Input (one pointer, keys, tilt) set by the host; Touch, TouchPhase, KeyCode. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

	public struct Touch
	{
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
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		// ---- host side: the state the next frame sees. A press and release between two frames still counts.
		public static void SetPointer(Vector3 position, bool isHeld)
		{
			pos = position;
			if (isHeld && !held) pressed = true;
			if (!isHeld && held) released = true;
			held = isHeld;
		}
		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld && keys.Add(key)) keysPressed.Add(key);
			if (!isHeld && keys.Remove(key)) keysReleased.Add(key);
		}
		public static void SetAcceleration(Vector3 a) { acceleration = a; }

		// ---- script side
		public static bool mousePresent { get; set; } = true;
		public static Vector3 mousePosition { get { return framePos; } }
		public static Vector3 acceleration { get; private set; }
		/// <summary>
		/// Only button 0 is tracked here, so buttons 1 and 2 always read false, unlike Unity, which
		/// reports each mouse button.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && frameHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>
		/// The index is ignored and the one pointer comes back with tapCount fixed at 1; Unity
		/// throws for an index at or past touchCount.
		/// </summary>
		public static Touch GetTouch(int index)
		{
			Vector3 d = framePos - lastFramePos;
			return new Touch {
				position = new Vector2(framePos.x, framePos.y), deltaPosition = new Vector2(d.x, d.y), deltaTime = Time.unscaledDeltaTime, tapCount = 1,
				phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : d.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary };
		}
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		internal static void BeginFrame()
		{
			lastFramePos = framePos; framePos = pos;
			frameHeld = held; down = pressed; up = released; pressed = released = false;
			keysDown.Clear(); keysDown.UnionWith(keysPressed); keysPressed.Clear();
			keysUp.Clear(); keysUp.UnionWith(keysReleased); keysReleased.Clear();
		}
		internal static void Reset()
		{
			pos = framePos = lastFramePos = Vector3.zero; acceleration = Vector3.zero; mousePresent = true;
			held = frameHeld = pressed = released = down = up = false;
			keys.Clear(); keysPressed.Clear(); keysReleased.Clear(); keysDown.Clear(); keysUp.Clear();
		}
	}

	public enum KeyCode
	{
		None = 0, Escape = 27,
		U = 117
	}
}

// Engine stand-in (UnityEngine): Time (one frame is 0.02 s of unscaled time). Not the real engine.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 0.02f;
		static float dt = Step, scale = 1f, fixedDue;
		static double elapsed;
		internal static bool inFixed;

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float fixedDeltaTime { get; set; } = Step;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
		public static float time { get { return (float)elapsed; } }
		public static int frameCount { get; private set; }

		internal static void BeginFrame() { frameCount++; dt = Step * scale; elapsed += dt; fixedDue += dt; }
		// true while the scaled time run up holds one more fixed step, which it then takes from it
		internal static bool FixedStepDue() { if (fixedDue < fixedDeltaTime - 1e-6f) return false; fixedDue -= fixedDeltaTime; return true; }
		internal static void Reset() { dt = Step; scale = 1f; elapsed = 0; fixedDue = 0; frameCount = 0; inFixed = false; fixedDeltaTime = Step; }
	}
}

// Blank art for the scenes built in code: textures, sprites, fonts, clips with a name and a length.
using UnityEngine;

namespace Host
{
	public static class Art
	{
		public static Texture2D Texture(string name, int w = 4, int h = 4)
		{
			Texture2D t = new Texture2D(w, h);
			t.name = name;
			return t;
		}

		public static Sprite Sprite(string name)
		{
			Sprite s = UnityEngine.Sprite.Create(Texture(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}

		public static Font Font(string name)
		{
			return new Font(name);
		}

		// An animation clip: name, length in seconds, and events (see Event).
		public static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
		{
			AnimationClip c = new AnimationClip(name, length);
			foreach (AnimationEvent e in events)
				c.AddEvent(e);
			return c;
		}

		// An animation event calling `function` on the animated object at `time` (s), with an optional
		// parameter: a string, a float, or an int or enum value (sent as its int).
		public static AnimationEvent Event(string function, float time, object parameter = null)
		{
			AnimationEvent e = new AnimationEvent(function, time);
			if (parameter is string s) e.stringParameter = s;
			else if (parameter is float f) e.floatParameter = f;
			else if (parameter != null) e.intParameter = System.Convert.ToInt32(parameter);
			return e;
		}

		// A silent audio clip with a name and a length in seconds.
		public static AudioClip Audio(string name, float length = 1f)
		{
			return new AudioClip(name, length);
		}
	}
}

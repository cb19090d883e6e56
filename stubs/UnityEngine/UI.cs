// Engine stand-in (UnityEngine): Canvas, Font, Sprite, UnityEvent and the UI components (Text, Image, RawImage, Button). Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine
{
	// Prints "canvas PATH: enabled" / "canvas PATH: disabled" when its `enabled` changes (not while the host builds a scene).
	public class Canvas : Behaviour
	{
		protected internal override void OnEnabledChanged()
		{
			if (!Engine.Building) Engine.Log("canvas " + Engine.PathOf(transform) + ": " + (enabled ? "enabled" : "disabled"));
		}
	}

	public class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;

		public Sprite(string name, Texture2D texture = null)
		{
			this.name = name; this.texture = texture;
			if (texture != null) rect = new Rect(0, 0, texture.width, texture.height);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite(texture != null ? texture.name : "", texture) { rect = rect, pivot = pivot };
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
	}

	public class MaskableGraphic : Graphic { }

	// Prints "text PATH: TEXT" when its text changes (line breaks written as \n, so it stays one line; not while the host builds a scene).
	public class Text : MaskableGraphic
	{
		string m_text = "";
		public Font font;

		public string text
		{
			get { return m_text; }
			set
			{
				string v = value ?? "";
				if (v == m_text) return;
				m_text = v;
				if (!Engine.Building) Engine.Log("text " + Engine.PathOf(transform) + ": " + v.Replace("\r", "").Replace("\n", "\\n"));
			}
		}
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		float m_fill = 1f;
		public float fillAmount { get { return m_fill; } set { m_fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Selectable : Behaviour
	{
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : Events.UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}

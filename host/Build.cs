// Helpers to build scene objects in code: an object under a parent, with components.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static class Build
	{
		// A new object named `name` under `parent` (null: a root), at local position `pos`, with no
		// local rotation or scale (it turns and scales with its parent).
		public static GameObject Go(string name, GameObject parent = null, Vector3 pos = default(Vector3))
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = pos;
			return go;
		}

		// A new object with component T; returns the component.
		public static T Go<T>(string name, GameObject parent = null, Vector3 pos = default(Vector3)) where T : Component
		{
			return Go(name, parent, pos).AddComponent<T>();
		}

		public static T Add<T>(this GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}

		public static GameObject Tag(this GameObject go, string tag)
		{
			go.tag = tag;
			return go;
		}

		public static GameObject Off(this GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		// A UI text object.
		public static Text Text(string name, GameObject parent, string text = "")
		{
			Text t = Go<Text>(name, parent);
			t.text = text;
			return t;
		}

		// A button object with an Image; each action is added to its onClick.
		public static Button Button(string name, GameObject parent, params UnityAction[] actions)
		{
			GameObject go = Go(name, parent);
			go.AddComponent<Image>();
			Button b = go.AddComponent<Button>();
			foreach (UnityAction a in actions)
				b.onClick.AddListener(a);
			return b;
		}

		// An Animation holding the clips by their names (the first is its default clip, for Play());
		// it plays nothing until asked.
		public static Animation Anim(this GameObject go, params AnimationClip[] clips)
		{
			Animation a = go.GetComponent<Animation>();
			if (a == null)
			{
				a = go.AddComponent<Animation>();
				a.playAutomatically = false;
			}
			foreach (AnimationClip c in clips)
				a.AddClip(c, c.name);
			return a;
		}

		// An Animator whose states are the clips (state name = clip name, its length and events).
		public static Animator States(this GameObject go, params AnimationClip[] states)
		{
			Animator a = go.GetComponent<Animator>();
			if (a == null)
				a = go.AddComponent<Animator>();
			foreach (AnimationClip c in states)
				a.SetStateClip(c.name, c);
			return a;
		}

		// A box collider of the given size and centre.
		public static BoxCollider Box(this GameObject go, Vector3 size, Vector3 center = default(Vector3), bool trigger = false)
		{
			BoxCollider b = go.AddComponent<BoxCollider>();
			b.size = size;
			b.center = center;
			b.isTrigger = trigger;
			return b;
		}
	}
}

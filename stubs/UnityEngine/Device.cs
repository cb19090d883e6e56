// Engine stand-in (UnityEngine): the device camera (WebCamTexture, WebCamDevice) and the Android bridge (AndroidJavaClass, AndroidJavaObject). Not the real engine.
using System;

namespace UnityEngine
{
	public struct WebCamDevice
	{
		readonly string m_name;
		readonly bool m_front;
		public WebCamDevice(string name, bool isFrontFacing) { m_name = name; m_front = isFrontFacing; }
		public string name { get { return m_name; } }
		public bool isFrontFacing { get { return m_front; } }
	}

	// A stand-in camera that delivers 640x480 frames of nothing. The host may replace the device list
	// (an empty array: the device has no camera; null: back to the one front-facing stand-in).
	public class WebCamTexture : Texture
	{
		static WebCamDevice[] device_list;
		public static WebCamDevice[] devices
		{
			get { return (WebCamDevice[])(device_list ?? new[] { new WebCamDevice("Front Camera", true) }).Clone(); }
			set { device_list = value != null ? (WebCamDevice[])value.Clone() : null; }
		}

		public string deviceName;
		public int requestedWidth, requestedHeight;
		public float requestedFPS;

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
		{
			this.deviceName = deviceName ?? ""; this.requestedWidth = requestedWidth; this.requestedHeight = requestedHeight; this.requestedFPS = requestedFPS;
			tex_width = 640; tex_height = 480;
		}

		public override int width { get { return tex_width; } set { } }
		public override int height { get { return tex_height; } set { } }

		public void Play() { }
		public void Stop() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string class_name;
		public AndroidJavaObject(string className, params object[] args) { class_name = className; }

		public T GetStatic<T>(string fieldName)
		{
			if (class_name == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			return default(T);
		}

		// The stand-in activity: moveTaskToBack sends the game to the background.
		public T Call<T>(string methodName, params object[] args)
		{
			if (class_name == "android.app.Activity" && methodName == "moveTaskToBack")
			{
				Engine.SendMessageToAll("OnApplicationFocus", false);
				if (typeof(T) == typeof(bool)) return (T)(object)true;
			}
			return default(T);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

// Engine stand-in (UnityEngine): Application (level loading, data folder, URL, language), AsyncOperation, Screen and their enums. Not the real engine.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Czech = 7, Danish = 8, Dutch = 9,
		English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19,
		Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28,
		Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
		Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}
	public enum UserAuthorization { WebCam = 1 }
	public enum ScreenOrientation { Unknown = 0, LandscapeLeft = 3 }
	public static class SleepTimeout { public const int SystemSetting = -2; }

	// Progress climbs to 0.9 over a few frames, then the scene loads at the end of a frame and isDone is true.
	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		internal int step;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		internal override bool KeepWaiting { get { return !isDone; } }
	}

	public static class Application
	{
		static string persistentPath;
		static SystemLanguage? language;

		// Set by the host; default: a folder under the user's data folder. The folder is made when read.
		public static string persistentDataPath
		{
			get
			{
				if (persistentPath == null)
				{
					string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					// A fixed folder name in this stub; Unity builds the path from the company and
					// product names.
					persistentPath = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "racing-game");
				}
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
			set { persistentPath = value; }
		}
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(name); }
		/// <summary>
		/// Only logs the URL; Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Log("open url: " + url); }
		/// <summary>
		/// Always true in this stub, whatever the mode; Unity reports whether the user has granted
		/// that access.
		/// </summary>
		public static bool HasUserAuthorization(UserAuthorization mode) { return true; }

		// The process's UI culture, unless the host sets it.
		public static SystemLanguage systemLanguage
		{
			get { return language ?? FromCulture(CultureInfo.CurrentUICulture); }
			// The setter exists only in this stub; Unity's systemLanguage is read-only.
			set { language = value; }
		}
		static SystemLanguage FromCulture(CultureInfo c)
		{
			switch (c.TwoLetterISOLanguageName)
			{
				case "af": return SystemLanguage.Afrikaans; case "ar": return SystemLanguage.Arabic; case "eu": return SystemLanguage.Basque;
				case "be": return SystemLanguage.Belarusian; case "bg": return SystemLanguage.Bulgarian; case "ca": return SystemLanguage.Catalan;
				case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") || c.Name.EndsWith("MO") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				case "cs": return SystemLanguage.Czech; case "da": return SystemLanguage.Danish; case "nl": return SystemLanguage.Dutch;
				case "en": return SystemLanguage.English; case "et": return SystemLanguage.Estonian; case "fo": return SystemLanguage.Faroese;
				case "fi": return SystemLanguage.Finnish; case "fr": return SystemLanguage.French; case "de": return SystemLanguage.German;
				case "el": return SystemLanguage.Greek; case "he": return SystemLanguage.Hebrew; case "hu": return SystemLanguage.Hungarian;
				case "is": return SystemLanguage.Icelandic; case "id": return SystemLanguage.Indonesian; case "it": return SystemLanguage.Italian;
				case "ja": return SystemLanguage.Japanese; case "ko": return SystemLanguage.Korean; case "lv": return SystemLanguage.Latvian;
				case "lt": return SystemLanguage.Lithuanian; case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
				case "pl": return SystemLanguage.Polish; case "pt": return SystemLanguage.Portuguese; case "ro": return SystemLanguage.Romanian;
				case "ru": return SystemLanguage.Russian; case "sr": case "hr": case "bs": return SystemLanguage.SerboCroatian;
				case "sk": return SystemLanguage.Slovak; case "sl": return SystemLanguage.Slovenian; case "es": return SystemLanguage.Spanish;
				case "sv": return SystemLanguage.Swedish; case "th": return SystemLanguage.Thai; case "tr": return SystemLanguage.Turkish;
				case "uk": return SystemLanguage.Ukrainian; case "vi": return SystemLanguage.Vietnamese;
				default: return SystemLanguage.Unknown;
			}
		}
		internal static void Reset() { persistentPath = null; language = null; }
	}

	public static class Screen
	{
		/// <summary>
		/// Starts at 1280 by 720 and can be set in this stub; Unity reports the real screen size,
		/// and its width and height are read-only.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		internal static void Reset() { width = 1280; height = 720; orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting; }
	}
}

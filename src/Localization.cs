using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

// Every screen's texts, from one tab-separated file in Resources: a header "key", then one
// language code a column; below it one key a line. A missing key gives back the key.
public static class Localization {

	public const string NO_SET_LANGUAGE = "NO_SET";

	const string FILE_NAME = "Localization";
	const string DEFAULT_LANGUAGE = "en";

	static List<string> languages;				// codes, in the file's column order
	static Dictionary<string, string[]> texts;	// key -> one text a language
	static int current_language;

	static void Load()
	{
		if (texts != null)
			return;

		languages = new List<string>();
		texts = new Dictionary<string, string[]>();

		TextAsset file = Resources.Load<TextAsset>(FILE_NAME);
		if (file == null)
		{
			Debug.LogError("Localization: " + FILE_NAME + " not found");
			return;
		}

		string[] lines = file.text.Split('\n');
		string[] header = lines[0].TrimEnd('\r').Split('\t');
		for (int i = 1; i < header.Length; i++)
			languages.Add(header[i]);

		for (int l = 1; l < lines.Length; l++)
		{
			string[] cells = lines[l].TrimEnd('\r').Split('\t');
			if (cells[0].Length == 0)
				continue;
			string[] row = new string[languages.Count];
			for (int i = 0; i < row.Length; i++)
				row[i] = i + 1 < cells.Length ? cells[i + 1] : string.Empty;
			texts[cells[0]] = row;
		}
	}

	// the given language; for NO_SET_LANGUAGE or one the file lacks, the device's language if the
	// file has it, else English.
	public static void setLanguage(string code)
	{
		Load();
		int idx = languages.IndexOf(code);
		if (idx < 0)
			idx = languages.IndexOf(DeviceLanguage());
		if (idx < 0)
			idx = languages.IndexOf(DEFAULT_LANGUAGE);
		current_language = Mathf.Max(0, idx);
	}

	// the device's language as a two-letter code (SystemLanguage.Italian -> "it").
	static string DeviceLanguage()
	{
		string name = Application.systemLanguage.ToString();
		foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
		{
			if (culture.EnglishName == name)
				return culture.TwoLetterISOLanguageName;
		}
		return DEFAULT_LANGUAGE;
	}

	// the text as the file holds it (a "\n" stays two characters).
	public static string getTextNormal(string key)
	{
		Load();
		string[] row;
		if (!texts.TryGetValue(key, out row) || current_language >= row.Length)
			return key;

		// an empty cell falls back to English.
		if (row[current_language].Length > 0)
			return row[current_language];
		int en = languages.IndexOf(DEFAULT_LANGUAGE);
		return en >= 0 && row[en].Length > 0 ? row[en] : key;
	}

	// the text with the file's "\n" turned into line breaks.
	public static string getText(string key)
	{
		return getTextNormal(key).Replace("\\n", "\n");
	}

	// keeps on the button only the images whose names are languages of the file.
	public static void initLanguages(MultiImageButton b)
	{
		Load();
		List<Sprite> kept = new List<Sprite>();
		foreach (Sprite image in b.images)
		{
			if (languages.Contains(image.name))
				kept.Add(image);
		}
		b.images = kept.ToArray();
	}
}

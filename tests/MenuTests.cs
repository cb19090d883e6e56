using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Save and load, the options in the main menu, the reminder notifications, the parental
// gate; then the rules of the reminders' messages and of the fonts.
public class MenuTests
{
	[Fact]
	public void OptionsAndLanguageComeBackOnTheNextStart()
	{
		Session first = new Session();
		string[] saved = first.Do(Session.ToMenu + "click B_Options\nframes 30\nclick B_Sound\nclick B_Controls\nclick B_Language\n" +
			"click B_Close_Options\nframes 30\nshow PlayerData\nquit\n").Where(l => l.StartsWith("PlayerData.save.")).ToArray();
		Assert.Contains("PlayerData.save.audio_is_active = False", saved);
		Assert.Contains("PlayerData.save.use_accelerometer = True", saved);
		Assert.Contains("PlayerData.save.selected_language = it", saved);

		using (Session second = new Session(first.data))
		{
			string[] lines = second.Do("frames 400\nshow PlayerData\nshow B_Sound\n");
			Assert.Equal(saved, lines.Where(l => l.StartsWith("PlayerData.save.")).ToArray());
			Assert.Contains("Image.sprite = sound_off", lines);
			Assert.Equal(0f, AudioListener.volume);
		}
	}

	[Fact]
	public void ASaveHoldingAForeignTypeIsRefusedAtTheStart()
	{
		using (Session s = new Session(Session.Folder(new List<string> { "it" })))
		{
			string[] lines = s.Do("frames 100\nshow PlayerData\n");
			Assert.Contains(lines, l => l.StartsWith("error: SerializationException: Unexpected type in save file: System.Collections.Generic.List"));
			// nothing of the file is taken: the save stays a new one, and the game stays on Boot
			Assert.Contains("PlayerData.save.selected_language = " + Localization.NO_SET_LANGUAGE, lines);
			Assert.DoesNotContain("scene loaded: MainMenu", lines);
		}
	}

	[Fact]
	public void OptionsPanelLocksTheMenuTogglesSoundControlsAndCyclesTheLanguages()
	{
		// as a guest, then signed in as Ben (the login banner hidden; the default players are not listed)
		foreach (bool signed_in in new[] { false, true })
		using (Session s = signed_in ? new Session(null, "Anna", "Ben") : new Session())
		{
			s.Do(Session.ToMenu + (signed_in ? "click B_Login\nframes 30\ndown 500 300\nup 500 300\nclick UserButton(Clone) 2\nframes 30\n" : ""));
			string[] open = s.Do("click B_Options\nframes 30\nclick B_Login\nclick SinglePlayer\nclick MultiPlayer\nclick B_Sound\n");
			Assert.Contains("animation GUI_MainMenu: GoToOptions", open);
			foreach (string b in new[] { "B_Login", "SinglePlayer", "MultiPlayer" })
				Assert.Contains("host: click " + b + ": no active button", open);
			Assert.Equal(0f, AudioListener.volume);
			s.Do("click B_Sound\nclick B_Controls\n");
			Assert.Equal(1f, AudioListener.volume);
			Assert.Contains("PlayerData.save.use_accelerometer = True", s.Do("show PlayerData\n"));

			// the button starts on the file's first language: each press shows the next, then the first again
			Assert.Contains("Image.sprite = en", s.Do("show B_Language\n"));
			string header = Resources.Load<TextAsset>("Localization").text.Split('\n')[0].TrimEnd('\r');
			string[] langs = header.Split('\t').Skip(1).ToArray();
			Assert.Equal(new[] { "en", "it", "pl", "ru" }, langs);
			for (int i = 1; i <= langs.Length; i++)
			{
				string[] shown = s.Do("click B_Language\nshow GUI_MainMenu/B_TermsConditions/Text\nshow GUI_MainMenu/B_Login/banner/text\n" +
					"show Select_car_text\nshow PlayerData\n");
				Assert.Contains("PlayerData.save.selected_language = " + langs[i % langs.Length], shown);
				foreach (string key in new[] { "MKChallenge.Terms", "EvviTra.login_text", "EvviTra.player_select_car" })
					Assert.Contains("Text.text = " + Session.Text(key), shown);
				Assert.True(signed_in || shown.Any(l => l.StartsWith("PlayerData.user_list = {user_id=default_id0; name=" + Localization.getText("EvviTra.Giocatore_1") + ";")));
				Assert.Contains("Text.font = " + (i % langs.Length >= 2 ? "pl_ru_font" : "normal_font"), shown);
			}
			// with the sound off the menu's swoosh is not heard
			string[] off = s.Do("click B_Sound\nclick B_Close_Options\nclick SinglePlayer\n");
			Assert.Contains("analytics: singleplayer / start /  / -1", off);
			Assert.DoesNotContain(off, l => l.StartsWith("sound "));
		}
	}

	[Fact]
	public void SixRemindersWhenTheOptionsStartAndAgainWhenTheGameComesBack()
	{
		// a start is a new launch: the game's static "first focus" flag is fresh again
		typeof(PlayerData).GetField("first_time", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		MKServices2015.notifications.Clear();
		using (Session s = new Session())
		{
			string[] start = s.Do("frames 400\n");
			int menu = Array.IndexOf(start, "scene loaded: MainMenu");
			Assert.DoesNotContain(start.Take(menu), l => l.StartsWith("mk services: notification"));
			Assert.Equal(new[] { 1, 7, 15, 30, 60, 90 }.Select(d => d * 24 * 3600),
				Enumerable.Range(1, 6).Select(id => MKServices2015.notifications[id].delay_seconds));

			MKServices2015.notifications.Clear();
			Assert.DoesNotContain(s.Do("focus off\n"), l => l.StartsWith("mk services: notification"));
			string[] back = s.Do("focus on\n");
			Assert.Equal(6, back.Count(l => l.StartsWith("mk services: notification") && l.Contains(" s: ")));
			Assert.Equal(Enumerable.Range(1, 6), MKServices2015.notifications.Keys.OrderBy(id => id));
		}
		MKServices2015.notifications.Clear();
	}

	[Fact]
	public void TermsAndLoginAskTheParentalSwipe()
	{
		using (Session s = new Session())
		{
			s.Do(Session.ToMenu);
			// with the service failed, Login opens nothing and leaves the options button on
			MKServices2015 mk = Session.Find<MKServices2015>();
			mk.SERVICE_STATUS = MKStatus.COMMUNICATION_FAILED;
			s.Do("click B_Login\n");
			Assert.True(GameObject.Find("B_Options").GetComponent<UnityEngine.UI.Button>().enabled);
			mk.SERVICE_STATUS = MKStatus.TOKEN_INVALID;
			// too short, then too slanted: the gate closes without the link
			foreach (float[] wrong in new[] { new[] { 140f, 0f }, new[] { 200f, 140f } })
			{
				string[] lines = Gate(s, "B_TermsConditions", wrong[0], wrong[1]);
				Assert.Contains("canvas GUI_ParentalControl: disabled", lines);
				Assert.DoesNotContain(lines, l => l.StartsWith("open url"));
			}
			Assert.Contains("open url: " + Localization.getText("EvviTra.terms_link"), Gate(s, "B_TermsConditions", 200, 120));
			Assert.Contains("mk services: open login", Gate(s, "B_Login", 200, 120));
		}
	}

	// Opens the gate with the button, reads which swipe it asks and swipes that way: `main` pixels
	// along it and `side` across.
	static string[] Gate(Session s, string button, float main, float side)
	{
		string shown = s.Do("click " + button + "\nframes 30\nshow GUI_ParentalControl/Text\n").First(l => l.StartsWith("Text.text = "));
		int gesture = Enumerable.Range(1, (int)PARENTAL_CONTROL_GESTURE.GESTURES_NUM).First(i => shown == "Text.text = " + Session.Text("MKChallenge.Parental_" + i));
		Vector2 dir = new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }[gesture - 1];
		Vector2 from = new Vector2(640, 360), to = from + dir * main + new Vector2(dir.y, dir.x) * side;
		return s.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "down {0} {1}\nmove {2} {3}\nup {2} {3}\nframes 2\n",
			from.x, from.y, to.x, to.y));
	}

	[Fact]
	public void ReminderMessagesFollowWhatIsUnlockedAndPolishRussianHaveTheirFont()
	{
		Engine.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "none_" + Guid.NewGuid().ToString("N"));
		GameObject boot = new GameObject("PlayerData");
		boot.SetActive(false);
		PlayerData pd = boot.AddComponent<PlayerData>();
		pd.save = new Save();
		pd.normal_font = new Font("normal");
		pd.pl_ru_font = new Font("pl_ru");
		boot.SetActive(true);
		Localization.setLanguage("en");
		PlayerData.MAX_CARS = 13;
		PlayerData.MAX_LEVELS = 3;
		UnityEngine.Random.InitState(4);
		Assert.Equal(Messages(1, 2, 3, 4), Sent(pd, 5, 1));
		Assert.Equal(Messages(1, 3, 4), Sent(pd, PlayerData.MAX_CARS, 1));		// every car: no "new car" message
		Assert.Equal(Messages(3, 4), Sent(pd, PlayerData.MAX_CARS, PlayerData.MAX_LEVELS));			// everything: no "new car" nor "new track"
		MKServices2015.notifications.Clear();

		foreach (string lang in new[] { "pl", "ru", "it", "en", Localization.NO_SET_LANGUAGE })
		{
			pd.save.selected_language = lang;
			Assert.Same(lang == "pl" || lang == "ru" ? pd.pl_ru_font : pd.normal_font, pd.GetFont());
		}
	}

	static HashSet<string> Messages(params int[] n)
	{
		return new HashSet<string>(n.Select(i => Localization.getTextNormal("EvviTra.push_notification_" + i)));
	}

	static HashSet<string> Sent(PlayerData pd, int cars, int tracks)
	{
		pd.save.cars_unlocked = cars;
		pd.save.map_nodes_unlocked = tracks;
		HashSet<string> seen = new HashSet<string>();
		for (int i = 0; i < 10; i++)
		{
			PlayerData.SetLocalNotifications();
			foreach (MKServices2015.LocalNotification n in MKServices2015.notifications.Values)
				seen.Add(n.message);
		}
		return seen;
	}
}

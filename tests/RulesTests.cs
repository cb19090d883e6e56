/*
 * Tests the game's own classes without a Session: localization fallback, a Bezier spline under its
 * object's transform, Timer expiry, AudioController's variant choice, and PlayerData's save file.
 * Each test first calls Engine.Reset to clear the shared static world, and tests run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The rules the game rests on, through the game's own classes.
public class RulesTests
{
	[Fact]
	public void LocalizationFallsBackToTheDeviceThenEnglishAndKeepsMissingKeys()
	{
		Engine.Reset();
		Application.systemLanguage = SystemLanguage.Italian;
		// With no language set, the Italian device language is used. An unknown code such as "xx"
		// also falls back to it.
		Localization.setLanguage(Localization.NO_SET_LANGUAGE);
		Assert.Equal("Giocatore 1", Localization.getText("EvviTra.Giocatore_1"));
		Localization.setLanguage("xx");
		Assert.Equal("Giocatore 1", Localization.getText("EvviTra.Giocatore_1"));

		// A French device has no texts of its own here and falls back to English. A missing key
		// comes back unchanged.
		Application.systemLanguage = SystemLanguage.French;
		Localization.setLanguage(Localization.NO_SET_LANGUAGE);
		Assert.Equal("Player 1", Localization.getText("EvviTra.Giocatore_1"));
		Assert.Equal("No.such_key", Localization.getText("No.such_key"));

		// getTextNormal keeps the escaped "\n" sequences, and getText turns them into real
		// newlines.
		Assert.Contains("\\n", Localization.getTextNormal("EvviTra.login_text"));
		Assert.Equal(Localization.getTextNormal("EvviTra.login_text").Replace("\\n", "\n"), Localization.getText("EvviTra.login_text"));
		Localization.setLanguage("it");
		Assert.Equal("Giocatore 1", Localization.getText("EvviTra.Giocatore_1"));
		// English is restored for the tests that follow.
		Localization.setLanguage("en");
	}

	[Fact]
	public void BezierSplineFollowsItsMovedAndTurnedObject()
	{
		Engine.Reset();
		BezierSpline spline = new GameObject("spline").AddComponent<BezierSpline>();
		// Seven points make two cubic curves in local space, one along +x and one along +z.
		// Turning 90° about y maps local x to world -z and local z to world +x, so t 0.5 at local
		// (3, 0, 0) lands at (10, 0, -3).
		spline.points = new Vector3[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0),
			new Vector3(3, 0, 1), new Vector3(3, 0, 2), new Vector3(3, 0, 3) };
		spline.transform.position = new Vector3(10, 0, 0);
		spline.transform.rotation = Quaternion.Euler(0, 90, 0);

		Assert.True(Vector3.Distance(new Vector3(10, 0, 0), spline.GetPoint(0f)) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(10, 0, -3), spline.GetPoint(0.5f)) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(13, 0, -3), spline.GetPoint(1f)) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(0, 0, -1), spline.GetDirection(0.25f)) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(1, 0, 0), spline.GetDirection(0.75f)) < 1e-4f);
	}

	[Fact]
	public void TimerEndsOnceOnTheCallWhereTheTimeRunsOut()
	{
		Engine.Reset();
		Timer timer = new Timer();
		// The first two Updates are still inside 0.05 s. The third returns true once, sets
		// progress to 1 and stops the timer, so the fourth returns false.
		timer.Start(0.05f);
		Assert.False(timer.Update());
		Assert.False(timer.Update());
		Assert.True(timer.running);
		Assert.True(timer.Update());
		Assert.Equal(1f, timer.progress);
		Assert.False(timer.running);
		Assert.False(timer.Update());
	}

	[Fact]
	public void AudioControllerPicksAmongTheCallersVariants()
	{
		Engine.Reset();
		AudioController audio = new GameObject("audio").AddComponent<AudioController>();
		audio.musics = Clips(typeof(MusicsNames));
		audio.sounds = Clips(typeof(SoundsNames));
		HashSet<string> played = new HashSet<string>();
		// Over 60 calls with 3 variants, every variant name must come up. The one-shot sources are
		// stopped each round, so only the newest play is recorded.
		for (int i = 0; i < 60; i++)
		{
			audio.PlaySound(SoundsNames.STAR_PICKUP_1, 3);
			foreach (AudioSource source in audio.GetComponents<AudioSource>())
				if (source.isPlaying && !source.loop)
					played.Add(source.clip.name);
			foreach (AudioSource source in audio.GetComponents<AudioSource>())
				if (!source.loop)
					source.Stop();
		}
		Assert.Equal(new HashSet<string> { "STAR_PICKUP_1", "STAR_PICKUP_2", "STAR_PICKUP_3" }, played);

		audio.PlaySound(SoundsNames.BOOST);
		Assert.Contains(audio.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "BOOST");
		audio.PlayMusic(MusicsNames.MAIN_MENU);
		// The music plays on the looping source, which separates it from the sounds.
		AudioSource music = Array.Find(audio.GetComponents<AudioSource>(), s => s.loop);
		Assert.Equal("MAIN_MENU", music.clip.name);
		Assert.True(music.isPlaying);
	}

	static AudioClip[] Clips(Type names)
	{
		// One 1-second clip is made per enum name, so a clip's name matches the value asked for.
		return Array.ConvertAll(Enum.GetNames(names), n => new AudioClip(n, 1f));
	}

	[Fact]
	public void PlayerDataSavesAndLoadsAndTheBinderRefusesForeignTypes()
	{
		Engine.Reset();
		// A new temporary folder becomes persistentDataPath, so the save file starts absent and is
		// deleted at the end.
		string data = Path.Combine(Path.GetTempPath(), "save_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		GameObject boot = new GameObject("PlayerData");
		// The component is added while its object is inactive and gets a Save before the object is
		// activated.
		boot.SetActive(false);
		PlayerData player_data = boot.AddComponent<PlayerData>();
		player_data.save = new Save();
		boot.SetActive(true);
		player_data.save.total_stars_num = 17;
		player_data.save.car_selected = CarsNames.HIDING_GREEN;
		player_data.save.selected_language = "it";
		player_data.Save();

		// A blank Save before Load shows that the three values come back from the file.
		player_data.save = new Save();
		player_data.Load();
		Assert.Equal(17, player_data.save.total_stars_num);
		Assert.Equal(CarsNames.HIDING_GREEN, player_data.save.car_selected);
		Assert.Equal("it", player_data.save.selected_language);

		// The save file is overwritten with a serialized List<string>, which Load must reject with
		// a SerializationException.
		using (FileStream file = File.Create(Path.Combine(data, "EVVITRA_2015_SAVE.dat")))
			new BinaryFormatter().Serialize(file, new List<string> { "not a save" });
		Assert.Throws<SerializationException>(() => player_data.Load());
		Directory.Delete(data, true);
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The multiplayer race against player one's ghost, the photo, and the ghost's rules.
public class MultiplayerPhotoTests
{
	// After the menu loads: what the menu sets for a race (tutorial already done), then its own load.
	static PlayerData ToRace(Session s, bool multi, CarsNames car, CarsNames car2)
	{
		s.Until("frames 5\n", "scene loaded: MainMenu", 100);
		return s.ToRace(car, null, "frames 1\n", 400, seed: 8, controls_chosen: false, set: pd =>
		{
			pd.playing_multiplayer = multi;
			pd.multiplayer_first_player_turn = true;
			pd.active_users = new[] { pd.user_list[0], pd.user_list[1] };
			pd.save.car_selected_player2 = car2;
		});
	}

	[Fact]
	public void MultiplayerRaceRecordsPlayerOneAndRacesPlayerTwoAgainstTheGhost()
	{
		using (Session s = new Session(null, "Anna", "Ben"))
		{
			ToRace(s, true, CarsNames.GOGANS_WOLF, CarsNames.HIDING_GREEN);
			List<string> lines = s.Do("frames 60\n").ToList();
			Assert.Contains("text GUI/TurnPopup/Name: Anna", lines);
			StartMinigamePush push = Object.FindObjectOfType<StartMinigamePush>();
			Assert.False(push.enabled);
			s.Do("down 640 360\nup 640 360\nframes 5\n");
			Assert.True(push.enabled);
			// player one swipes the push mini-game and races one lap while recorded
			s.Do("down 640 200\nup 640 450\n");
			s.Until("frames 50\n", "text GUI/TurnPopup/Name: Ben", 40);
			Assert.Contains(Object.FindObjectsOfType<PickUpAbleItem>(), p => !p.GetComponent<MeshRenderer>().enabled);

			lines = s.Do("frames 60\ndown 640 360\nup 640 360\nframes 5\n").ToList();
			Assert.Contains("text GUI/HUD_Multi/Name: Ben", lines);
			Assert.All(Object.FindObjectsOfType<PickUpAbleItem>(), p => Assert.True(p.GetComponent<MeshRenderer>().enabled));
			GameObject one = GameObject.Find("Player"), two = GameObject.Find("Opponent1");
			Assert.Equal("Player", two.tag);
			Assert.Equal("Opponent", one.tag);
			Assert.False(one.GetComponent<BoxCollider>().enabled);
			Assert.All(one.GetComponentsInChildren<MeshRenderer>(), m => Assert.Same(Object.FindObjectOfType<RaceLogic>().ghost_material, m.sharedMaterial));
			Assert.True(Object.FindObjectOfType<StartMinigamePlane>().enabled);
			// the plane's start, new this race, opens player two's car top once
			Transform top = two.GetComponentsInChildren<Transform>().First(t => t.name == "auto");
			Assert.True(Quaternion.Angle(Quaternion.Euler(-60, 0, 0), top.localRotation) < 0.1f);

			// player two flies the plane and drops the top; the ghost replays player one's lap beside player two
			s.Do("down 640 200\nmove 640 500\nup 640 500\nframes 120\ndown 640 500\nmove 640 200\nup 640 200\nframes 60\n");
			Assert.True(one.GetComponent<Rigidbody>().isKinematic);
			Assert.True(one.GetComponent<GhostSystem>().isPlaying);
			Vector3 at = one.transform.position;
			s.Do("frames 50\n");
			Assert.True(Vector3.Distance(at, one.transform.position) > 1f);
			Assert.True(Vector3.Distance(two.transform.position, one.transform.position) < 6f);

			lines = s.Until("frames 50\n", "animation GUI/EndPanel: EndRaceMulti", 40);
			lines.AddRange(s.Do("frames 30\n"));
			float[] times = Object.FindObjectOfType<RaceLogic>().race_times;
			Assert.Contains("text GUI/EndPanel/Multi/Name_1: Anna", lines);
			Assert.Contains("text GUI/EndPanel/Multi/Name_2: Ben", lines);
			Assert.Contains(lines, l => Regex.IsMatch(l, @"^text GUI/EndPanel/Multi/Time_1: 0:\d\d\.\d\d$"));
			Assert.Contains(lines, l => Regex.IsMatch(l, @"^text GUI/EndPanel/Multi/Time_2: 0:\d\d\.\d\d$"));
			Assert.True(times[0] > 5f && times[1] > 5f);
			Assert.Equal(times[0] <= times[1], Session.Child("GUI", "EndPanel/Multi/Winner_1").activeSelf);
			Assert.Equal(times[1] <= times[0], Session.Child("GUI", "EndPanel/Multi/Winner_2").activeSelf);
			s.Do("click B_Home\n");
			lines = s.Until("frames 20\n", "scene loaded: MainMenu");
			Assert.DoesNotContain(lines, l => l.StartsWith("error: "));
		}
	}

	[Fact]
	public void PhotoAfterARaceKeepsTheCupAndGoesThroughTheDataFolder()
	{
		using (Session s = new Session())
		{
			PlayerData pd = ToRace(s, false, CarsNames.MONSTER_RED, CarsNames.MONSTER_RED);
			s.Do("frames 5\ndown 640 500\nmove 640 250\nup 640 250\n");
			s.Until("frames 50\n", "animation GUI/EndPanel: EndRaceSingle", 60);
			s.Do("click B_Home\n");
			s.Until("frames 20\n", "canvas GUI_Photo: enabled");
			DeviceCamera dc = Object.FindObjectOfType<DeviceCamera>();
			RawImage preview = GameObject.Find("Photo_preview").GetComponent<RawImage>();
			Assert.IsType<WebCamTexture>(preview.texture);

			Assert.Contains("sound PlayerData: picture_taken", s.Do("click B_Shutter\n"));
			Assert.Same(dc._save_image, preview.texture);
			int pos = pd.last_position_reach;
			Assert.InRange(pos, 1, 4);
			Assert.Equal(pos == 1, Session.Child("GUI_Photo", "Photo_fake_cup_winner").activeSelf);
			Assert.Equal(pos > 1, Session.Child("GUI_Photo", "Photo_fake_cup_loser").activeSelf);
			pd.last_position_reach = 1;
			Object.FindObjectOfType<PhotoFakeGui>().Photo();
			Assert.True(GameObject.Find("Photo_fake_cup_winner") != null && GameObject.Find("Photo_fake_cup_loser") == null);

			string photo = Path.Combine(s.data, "PHOTO.png");
			s.Do("focus off\n");
			byte[] jpeg = File.ReadAllBytes(photo);
			Assert.True(jpeg[0] == 0xFF && jpeg[1] == 0xD8);
			s.Do("focus on\n");
			Assert.False(File.Exists(photo));
			Assert.True(dc.hasPhoto);
			s.Do("focus off\n");

			// with no camera device the windshield shows and the next return from a race goes to the map
			WebCamTexture.devices = new WebCamDevice[0];
			pd.LoadScene("MainMenu");
			List<string> lines = s.Until("frames 20\n", "canvas GUI_SelectTrack: enabled");
			Assert.DoesNotContain("canvas GUI_Photo: enabled", lines);
			Assert.True(Session.Child("GUI_Photo", "Windshield").activeSelf);
			Assert.DoesNotContain(lines, l => l.StartsWith("error: "));
			// the photo read back by the new menu is written again when the game next goes away
			s.Do("focus on\nfocus off\n");
			Assert.True(File.Exists(photo));
		}
	}

	[Fact]
	public void GhostSamplesTenTimesASecondInterpolatesAndNeverPlaysWhileRecording()
	{
		Engine.Reset();
		GhostSystem ghost = new GameObject("ghost").AddComponent<GhostSystem>();
		ghost.Initialize();
		ghost.StartStopRecord();
		ghost.StartStopPlay();
		Assert.False(ghost.isPlaying);
		// one second still, then a jump of 10 held for a second
		for (int i = 0; i < 50; i++) Engine.Frame();
		ghost.transform.position = new Vector3(10, 0, 0);
		for (int i = 0; i < 50; i++) Engine.Frame();
		ghost.StartStopRecord();

		ghost.transform.position = new Vector3(-5, 0, 0);
		ghost.StartStopPlay();
		Assert.True(ghost.isPlaying);
		ghost.StartStopRecord();
		List<float> xs = new List<float>();
		for (int i = 0; i < 150; i++) { Engine.Frame(); xs.Add(ghost.transform.position.x); }
		// still for about a second (10 samples), then between two samples it slides 2 a frame
		Assert.Equal(0f, xs[40]);
		int jump = xs.FindIndex(x => x > 0f);
		Assert.InRange(jump, 45, 55);
		Assert.Equal(new[] { 2f, 4f, 6f, 8f }, xs.Skip(jump).Take(4).Select(x => (float)Math.Round(x, 3)));
		Assert.All(xs.Skip(jump + 5), x => Assert.Equal(10f, x, 3));
	}
}

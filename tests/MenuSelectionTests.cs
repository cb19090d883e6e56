using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Login and avatar, multiplayer setup, garage, track map; then the rules of the garage's
// slot, the map's unlocks and the user list's drag limits.
public class MenuSelectionTests
{
	/// <summary>
	/// A press and a release at one point with no move between them, which the menus take as a tap
	/// on what lies under that point; the closing newline lets it be joined to more commands.
	/// </summary>
	const string Tap = "down 640 360\nup 640 360\n";
	/// <summary>
	/// Prefix of the line the Text stub logs when a cloned user button's name label changes;
	/// cutting it off leaves just the player name.
	/// </summary>
	const string UserNameLine = "text GUI_MainMenu/UserSelection/UsersPanel/UserButton(Clone)/name: ";
	/// <summary>
	/// From start-up to the track map: wait, open single player, wait for the garage, tap to take
	/// the car shown, wait for the map.
	/// </summary>
	const string ToMap = "frames 400\nclick SinglePlayer\nframes 200\n" + Tap + "frames 100\n";

	// A data folder whose save holds pending and banked stars and the open tracks (popups already answered).
	static string SavedMap(int pending, int total, int nodes, int races)
	{
		// The folder path returned here is what new Session takes as its first argument.
		return Session.Folder(new Save { stars_ready_to_add = pending, total_stars_num = total,
			map_nodes_unlocked = nodes, races_until_mkapp_advertisement = races, need_to_ask_camera_permission = false });
	}

	/// <summary>
	/// The garage tests read its z to tell which slot is shown, and the map test reads its x to
	/// follow the panning.
	/// </summary>
	static Vector3 CamAt() { return Object.FindObjectOfType<MenuCameraController>().transform.position; }
	static string TapOn(string name)
	{
		// The object's world position is projected through the main camera and cut to whole
		// pixels, so the tap lands wherever the object is drawn after the camera has moved.
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position);
		return "down " + (int)p.x + " " + (int)p.y + "\nup " + (int)p.x + " " + (int)p.y + "\n";
	}

	[Fact]
	public void LoginListsTheServicePlayersAndGuestsAndTheTappedAvatarComesBackOnTheNextStart()
	{
		// No data folder and three players from the service; the list shows them in that order and
		// then two guest entries from the localized texts.
		Session first = new Session(null, "Anna", "Ben", "Carla");
		string[] lines = first.Do(Session.ToMenu);
		Assert.Equal(new[] { "Anna", "Ben", "Carla", Localization.getText("MkRace.ospite_1"), Localization.getText("MkRace.ospite_2") },
			lines.Where(l => l.StartsWith(UserNameLine)).Select(l => l.Substring(UserNameLine.Length)));
		// The service connection start is reported to analytics once the menu is reached.
		Assert.Contains("analytics: mk_api / connection / start / -1", lines);
		// a drag over the list is no tap
		lines = first.Do("click B_Login\nframes 30\ndown 500 300\nmove 560 300\nup 560 300\nclick UserButton(Clone) 2\nshow PlayerData\n");
		// The press before the click moved 60 pixels, so the click on the second button is not
		// taken: the list stays open and no user name is saved.
		Assert.Contains("animation GUI_MainMenu: GoToUserSelect", lines);
		Assert.DoesNotContain("animation GUI_MainMenu: ExitUserSelect", lines);
		Assert.Contains("PlayerData.save.last_user_name = ", lines);
		// A press with no movement, followed by the same click, does choose the second player,
		// Ben, and closes the list.
		lines = first.Do("down 500 300\nup 500 300\nclick UserButton(Clone) 2\nshow banner\nshow B_Login/image\nshow PlayerData\nquit\n");
		Assert.Contains("animation GUI_MainMenu: ExitUserSelect", lines);
		Assert.Contains("GameObject.activeSelf = False", lines);
		Assert.Contains("RawImage.texture = Ben", lines);
		Assert.Contains("PlayerData.save.last_user_name = Ben", lines);

		// A new session on the first one's data folder brings back the saved last user as the
		// selected player and the login image.
		using (Session second = new Session(first.data))
		{
			// Pressing U adds the test players, whose names Genitore and Figlio 6 then appear in
			// the list.
			lines = second.Do("frames 400\nshow B_Login/image\nshow PlayerData\nkey U\n");
			Assert.Contains("RawImage.texture = Ben", lines);
			Assert.Contains("PlayerData.current_selected_name = Ben", lines);
			Assert.Contains(UserNameLine + "Genitore", lines);
			Assert.Contains(UserNameLine + "Figlio 6", lines);
		}
	}

	[Fact]
	public void MultiplayerIsLockedWithoutTheServiceElseTwoPlayersPickACarEach()
	{
		using (Session s = new Session())
		{
			string[] lines = s.Do(Session.ToMenu + "click MultiPlayer\nclick B_Close_Multiplayer_Lock\n");
			Assert.Contains("text GUI_MainMenu/Multiplayer_Lock_popup/text: " + Session.Text("MKRace.popUp_multiplayer_2"), lines);
			Assert.Contains("animation GUI_MainMenu: GoToMultiplayerLock", lines);
			Assert.Contains("animation GUI_MainMenu: ExitMultiplayerLock", lines);
			// With no service players the lock popup shows popUp_multiplayer_2; after forcing a
			// failed connection it shows popUp_multiplayer_1.
			Object.FindObjectOfType<MKServices2015>().SERVICE_STATUS = MKStatus.COMMUNICATION_FAILED;
			lines = s.Do("click MultiPlayer\n");
			Assert.Contains("text GUI_MainMenu/Multiplayer_Lock_popup/text: " + Session.Text("MKRace.popUp_multiplayer_1"), lines);
		}
		using (Session s = new Session(null, "Anna", "Ben", "Carla"))
		{
			s.Do(Session.ToMenu + "click MultiPlayer\nframes 30\ndown 500 300\nup 500 300\n");
			GameObject confirm = Object.FindObjectOfType<UserSelection>().confirm_but;
			// A second pick plays boing_3 and brings up the confirm button, as two players are
			// needed.
			Assert.Contains("sound PlayerData: boing_3", s.Do("click UserButton(Clone) 1\nclick UserButton(Clone) 2\n"));
			Assert.True(confirm.activeSelf);
			// A third pick plays boing_1 and is not taken: had it been taken, dropping player 2
			// next would still leave two picked and the confirm button would stay up.
			Assert.Contains("sound PlayerData: boing_1", s.Do("click UserButton(Clone) 3\n"));
			s.Do("click UserButton(Clone) 2\n");
			Assert.False(confirm.activeSelf);
			s.Do("click UserButton(Clone) 4\n");
			Assert.True(confirm.activeSelf);
			// The picked players are Anna and the first guest (button 4); confirming opens the car
			// selection with Anna's turn.
			string[] lines = s.Do("click B_Confirm_Users\nframes 200\n");
			Assert.Contains("canvas GUI_SelectCar: enabled", lines);
			Assert.Contains("text GUI_SelectCar/UserTurn/name: Anna", lines);
			// player one takes the first car; player two moves one slot on and takes the second
			lines = s.Do(Tap + "frames 40\n" + Tap + "frames 60\n");
			Assert.Contains("text GUI_SelectCar/UserTurn/name: " + Localization.getText("MkRace.ospite_1"), lines);
			// The 100-pixel drag to the left moves the second player one slot on before the tap,
			// so the two saved cars differ.
			lines = s.Do(Tap + "frames 40\ndown 900 360\nmove 800 360\nup 800 360\nframes 60\n" + Tap + "frames 200\nshow PlayerData\n");
			Assert.Contains("canvas GUI_SelectTrack: enabled", lines);
			Assert.Contains("PlayerData.save.car_selected = PINCAR_RED", lines);
			Assert.Contains("PlayerData.save.car_selected_player2 = PINCAR_ORANGE", lines);
		}
	}

	[Fact]
	public void GarageDragsSnapsShowsTheLockTakesTheShownCarAndGoesBack()
	{
		using (Session s = new Session())
		{
			s.Do(Session.ToMenu + "click SinglePlayer\nframes 200\n");
			// one slot and a bit: the camera snaps to slot 1, whose car comes out 0.3 s later
			string[] lines = s.Do("down 900 360\nmove 770 360\nup 770 360\nframes 10\n");
			Assert.DoesNotContain("animation Garage/Car_PINCAR_ORANGE/model: car_selection_in", lines);
			lines = s.Do("frames 10\n");
			Assert.Contains("animation Garage/Car_PINCAR_ORANGE/model: car_selection_in", lines);
			Assert.Contains("sound PlayerData: car_selection", lines);
			// The camera has settled on slot 1.
			Assert.Equal(-63f, CamAt().z, 3);
			// slot 5 is the first locked car: the lock shows and the car stays in
			lines = s.Do("down 900 360\nmove 500 360\nup 500 360\nframes 60\nshow GUI_SelectCar/Lock\n");
			Assert.Contains("Image.enabled = True", lines);
			Assert.DoesNotContain(lines, l => l.Contains("Car_MONSTER_BLUE/model: car_selection_in"));
			// far past the end: the last slot; back keeps the place for the next visit
			s.Do("down 1200 360\nmove -3000 360\nup -3000 360\nframes 100\n");
			Assert.Equal(-41f, CamAt().z, 3);
			Assert.Contains("canvas GUI_MainMenu: enabled", s.Do("click Button_back\nframes 200\n"));
			s.Do("click SinglePlayer\nframes 200\n");
			Assert.Equal(-41f, CamAt().z, 3);
			// A 1000-pixel drag to the right from the last slot comes to rest on the car that is
			// then taken and reported to analytics.
			lines = s.Do("down 300 360\nmove 1300 360\nup 1300 360\nframes 40\n" + Tap + "frames 200\nshow PlayerData\n");
			Assert.Contains("analytics: service / select car / PinCars_3 / -1", lines);
			Assert.Contains("canvas GUI_SelectTrack: enabled", lines);
			Assert.Contains("PlayerData.save.car_selected = PINCAR_YELLOW", lines);
		}
	}

	[Fact]
	public void TrackMapFillsTheStarsUnlocksPansSelectsAsksControlsRacesAndShowsTheAdvert()
	{
		using (Session s = new Session(SavedMap(7, 0, 1, 1)))
		{
			// the meter and the count grow over the transfer time, the count up to the target
			string[] lines = s.Do(ToMap + "frames 30\n");
			Assert.InRange(GameObject.Find("Star_Filler").transform.localScale.x, 0.2f, 0.9f);
			lines = lines.Concat(s.Do("frames 300\n")).ToArray();
			string[] counts = lines.Where(l => l.StartsWith("text GUI_SelectTrack/Star_Number_txt: ")).Select(l => l.Split(' ').Last()).ToArray();
			// The count first shows the pending seven, then restarts at 0 and counts up as the
			// stars move across.
			Assert.Equal(new[] { "7", "0", "1", "2", "3", "4", "5" }, counts.Take(7));
			Assert.Contains("animation TrackMap/Track_element_2: Cube_Unlocking", lines);
			Assert.Contains("animation TrackMap/Track_element_2: Cube_Selected", lines);
			// The stars were enough to open the second track, and the save now records two open
			// tracks.
			Assert.Equal(2, Object.FindObjectOfType<PlayerData>().save.map_nodes_unlocked);
			// Track 3 is still locked, so a tap on it plays the locked animation and boing_1
			// rather than selecting it.
			lines = s.Do(TapOn("Track_element_3") + "frames 5\n");
			Assert.Contains("animation TrackMap/Track_element_3: Cube_Locked", lines);
			Assert.Contains("sound PlayerData: boing_1", lines);
			// a drag pans, the camera glides on after the release and stops at the bounds
			s.Do("down 640 360\nmove 540 360\nmove 440 360\nup 440 360\n");
			float x = CamAt().x;
			s.Do("frames 5\n");
			Assert.True(CamAt().x > x + 1f);
			s.Do("frames 100\n");
			Assert.Equal(40f, CamAt().x, 3);

			// With every track open the same tap selects track 3 and asks about the controls;
			// choosing them goes through the loading scene into the race.
			Object.FindObjectOfType<TrackSelection>().CheatUnlockAll();
			lines = s.Do(TapOn("Track_element_3") + "frames 200\n");
			Assert.Contains("animation TrackMap/Track_element_3: Cube_Selected", lines);
			Assert.Contains("animation GUI_SelectTrack/Controls_popup: AssistedDrivePopupEnter", lines);
			lines = s.Do("click B_Controls_buttons\nframes 100\n");
			Assert.Contains("scene loaded: LoadingScreen", lines);
			Assert.Contains("scene loaded: Track_3", lines);
			// back from the race the advert opens (the counter was one race), and closes
			lines = s.Do("click B_Pause\nframes 50\nclick B_Options_Home\nframes 400\n");
			Assert.Contains("text GUI_SelectTrack/SPOT/text_1: " + Session.Text("MKChallenge.spot_1"), lines);
			s.Do("click b_close\n");
			Assert.False(Session.Child("GUI_SelectTrack", "SPOT").activeSelf);
			// Closing the advert resets the race counter to the full interval.
			Assert.Equal(PlayerData.RACES_BETWEEN_ADVERTISEMENT_POPUP, Object.FindObjectOfType<PlayerData>().save.races_until_mkapp_advertisement);
		}
	}

	[Fact]
	public void GarageSlotFollowsTheCameraAndIsClampedAtTheEnd()
	{
		using (Session s = new Session())
		{
			s.Do(Session.ToMenu + "click SinglePlayer\nframes 200\n");
			CarSelection garage = Object.FindObjectOfType<CarSelection>();
			// The garage's camera range on z.
			Assert.Equal(new Vector2(-66, -40), garage.camera_bounds);
			Transform cam = Object.FindObjectOfType<MenuCameraController>().transform;
			// Each pair sets the camera's z and expects that slot after one frame; -38 lies beyond
			// the upper bound -40 and still gives 12, the last slot.
			foreach (var (z, slot) in new[] { (-65.5f, 0), (-61.1f, 2), (-60.9f, 2), (-59f, 3), (-38f, 12) })
			{
				cam.position = new Vector3(cam.position.x, cam.position.y, z);
				s.Do("frames 1\n");
				Assert.Equal(slot, garage.selected_car);
			}
		}
	}

	[Fact]
	public void TrackUnlocksAimAtTheNextTargetCarryTheSurplusAndOpenTheCar()
	{
		// five tracks and the sixth car open, 4 banked and 15 pending: 9 open the sixth track, the 10 left
		// the seventh, which brings the seventh car out of the garage
		string data = Session.Folder(new Save { total_stars_num = 4, stars_ready_to_add = 15, map_nodes_unlocked = 5, cars_unlocked = 6,
			races_until_mkapp_advertisement = 4, need_to_ask_camera_permission = false });
		using (Session s = new Session(data))
		{
			// At start-up the next track needs 9 stars.
			Assert.Contains("text GUI_SelectTrack/Star_target_txt: 9", s.Do("frames 400\n"));
			// the eight locked cars stand on eight tracks
			Assert.Equal(8, Object.FindObjectsOfType<TrackSelectionContainer>().Count(c => c.unlocks_car));
			// The map's camera spot.
			Assert.Equal(new Vector3(15, 30, 130), GameObject.Find("POS_SelectTrack").transform.position);
			// 4 banked plus 15 pending makes 19: 9 open the sixth track and the 10 left open the
			// seventh, so after the tap on the car and 800 frames the target shows 10 and then 11.
			string[] lines = s.Do("click SinglePlayer\nframes 200\n" + Tap + "frames 800\nshow PlayerData\n");
			Assert.Equal(new[] { "10", "11" }, lines.Where(l => l.StartsWith("text GUI_SelectTrack/Star_target_txt: ")).Select(l => l.Split(' ').Last()).ToArray());
			Assert.Contains("animation TrackMap/Track_element_7/Unlock_car/model: car_unlock", lines);
			Assert.Contains("PlayerData.save.map_nodes_unlocked = 7", lines);
			Assert.Contains("PlayerData.save.stars_ready_to_add = 0", lines);
			Assert.Contains("PlayerData.save.cars_unlocked = 7", lines);
			// The seventh car's body now carries an instance of that car's own material.
			Assert.Equal("car_MONSTER_GREEN (Instance)", GameObject.Find("Garage/Car_MONSTER_GREEN/model/body").GetComponent<MeshRenderer>().sharedMaterial.name);
			// back to the garage, the won car comes out and is taken
			lines = s.Do("click Button_back_st\nframes 200\ndown 1000 360\nmove 400 360\nup 400 360\nframes 60\n" + Tap + "frames 200\nshow PlayerData\n");
			Assert.Contains("animation Garage/Car_MONSTER_GREEN/model: car_selection_in", lines);
			Assert.Contains("PlayerData.save.car_selected = MONSTER_GREEN", lines);
		}
	}

	[Fact]
	public void UserListDragsOnlyWithMoreThanThreePlayers()
	{
		using (Session s = new Session(null, "Anna", "Ben"))
		{
			s.Do(Session.ToMenu + "click B_Login\nframes 10\n");
			RectTransform panel = GameObject.Find("UsersPanel").GetComponent<RectTransform>();
			const string Left = "down 1200 300\nmove 0 300\nmove -1200 300\nup -1200 300\nframes 20\n", Right = "down 0 300\nmove 1200 300\nmove 2400 300\nup 2400 300\nframes 20\n";
			s.Do(Left);
			// Two service players: the drag leaves the list where it was.
			Assert.Equal(0f, panel.anchoredPosition.x);
			// seven test players, five of them shown for the login (the last two count as guests)
			s.Do("click B_Close_UserSelection\nkey U\nclick B_Login\n");
			// After U adds the test players and the list is opened again it starts 100 to the
			// left.
			Assert.Equal(-100f, panel.anchoredPosition.x);
			// the rebuilt list holds no button of the old one
			Assert.Contains("Text.text = Genitore", s.Do("show UserButton(Clone)/name\n"));
			s.Do(Left);
			// A long drag to the left stops at -400, and a long drag to the right brings the list
			// back to 0.
			Assert.Equal(-400f, panel.anchoredPosition.x);
			s.Do(Right);
			Assert.Equal(0f, panel.anchoredPosition.x);
			s.Do("click B_Close_UserSelection\nclick MultiPlayer\n" + Left);
			// The multiplayer list, opened after the same change, goes as far as -800 for the same
			// drag.
			Assert.Equal(-800f, panel.anchoredPosition.x);
		}
	}
}

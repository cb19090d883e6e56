/*
 * Plays scripted touches, frames and clicks through a Session, then reads the printed lines back
 * to check three things: how each car family starts a race, what happens during the race, and how
 * the race ends and pays out. The rule tests then call RaceLogic, CarRun and UIController directly
 * on a loaded track. Each test keeps one Session and calls ToRace again to begin a new race on the
 * same running game. Started reads the mini-game flag after a gesture. SetT writes the private
 * spline position fields that the ranking and lap rules read.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The start mini-games, the single-player race and its end; then the race's rules.
public class RaceTests
{
	// Once the menu is up, the save as the garage and the track map leave it (car taken at its garage
	// slot, controls chosen, tutorial done), then the first track's load as MenuCameraController does it.
	static PlayerData ToRace(Session s, CarsNames car, bool accelerometer = false)
	{
		// A tries value of 1 makes Session run "frames 50" once after the load and assert that
		// "scene loaded: Track_1" was printed within those frames.
		return s.ToRace(car, "frames 50\n", "frames 50\n", 1, set: pd =>
		{
			pd.save.use_accelerometer = accelerometer;
			// Each car's slot lies 2 units further along z per enum value, so a car whose value is
			// 3 is placed at GaragePos plus (0, 0, 6).
			pd.lastCarSelectedPos = Host.MenuScene.GaragePos + new Vector3(0, 0, 2 * (int)car);
			pd.lastCarSelectedRot = Quaternion.Euler(10, 270, 0);
		});
	}

	/// <summary>
	/// This is true once the last printed RaceLogic.start_minigame_active reads False, meaning the
	/// start mini-game is over. A failed gesture leaves it active for the next try.
	/// </summary>
	static bool Started(Session s, string gesture)
	{
		return Session.Value(s.Do(gesture + "\nshow RaceLogic\n"), "RaceLogic.start_minigame_active") == "False";
	}

	/// <summary>
	/// All four gestures run at x 640. UP and DOWN sweep 300 pixels in opposite directions through
	/// two moves. SHORT_UP covers only 150 pixels (200 to 350) and SHORT_DOWN only 100 (500 to
	/// 400).
	/// </summary>
	const string UP = "down 640 200\nmove 640 350\nmove 640 500\nup 640 500\n";
	const string SHORT_UP = "down 640 200\nmove 640 300\nup 640 350\n";
	const string DOWN = "down 640 500\nmove 640 350\nmove 640 200\nup 640 200\n";
	const string SHORT_DOWN = "down 640 500\nmove 640 400\nup 640 400\n";

	[Fact]
	public void EachCarFamilyStartsTheRaceOnlyOnItsOwnGesture()
	{
		using (Session s = new Session())
		{
			ToRace(s, CarsNames.GOGANS_CROC);
			// Each ToRace below starts a new race, and within one race the failed gestures are
			// tried before the one that starts it.
			Assert.False(Started(s, SHORT_UP + DOWN));
			Assert.True(Started(s, UP));
			// Ten frames after the start, the main camera's fieldOfView is expected to have moved
			// off 60.
			Assert.NotEqual("60", Session.Value(s.Do("frames 10\nshow Main Camera\n"), "Camera.fieldOfView"));

			ToRace(s, CarsNames.MONSTER_RED);
			Assert.False(Started(s, UP + SHORT_DOWN + "frames 60\n"));
			Assert.True(Started(s, DOWN));

			ToRace(s, CarsNames.PINCAR_RED);
			// Neither the swipes nor a tap at (100, 600), away from the pin, starts the pin car.
			Assert.False(Started(s, SHORT_DOWN + "frames 60\n" + DOWN + "down 100 600\nup 100 600\n"));
			// the hint shows on the pin: a tap there hits it through the camera
			string[] tap = s.Do(Session.PinTap() + "show RaceLogic\n");
			Assert.Contains("animation Starter_pin: StarterPin", tap);
			Assert.Equal("False", Session.Value(tap, "RaceLogic.start_minigame_active"));

			ToRace(s, CarsNames.HIDING_GREEN);
			// For the hiding car, a DOWN that is followed by more touches fails, and so does UP
			// after a wait. Only DOWN followed by 60 frames without touches starts the race.
			Assert.False(Started(s, DOWN + UP + "frames 40\n" + DOWN));
			Assert.False(Started(s, "frames 80\n" + UP));
			Assert.True(Started(s, DOWN + "frames 60\n"));
		}
	}

	[Fact]
	public void OpponentsRaceLapsPositionsStarsPadsResetsCameraAndSteering()
	{
		using (Session s = new Session())
		{
			ToRace(s, CarsNames.GOGANS_CROC);
			// These references are taken before the race runs and reused below for the wheel check
			// and for moving Opponent2 and Opponent3.
			CarRun[] cars = Object.FindObjectsOfType<CarRun>();
			// Value takes the last matching line, so with Main Camera, Opponent1 and Shadow(Clone)
			// shown in that order, each key is read from the last shown object that prints it.
			string[] race = s.Do(UP + "frames 560\nshow Main Camera\nshow Opponent1\nshow Shadow(Clone)\n");
			Assert.Contains("text GUI/HUD_Single/Lap: 2", race);
			Assert.Contains("text GUI/HUD_Single/Stars: 1", race);
			Assert.Contains(race, l => l.StartsWith("text GUI/HUD_Single/Position: ") && l != "text GUI/HUD_Single/Position: 1");
			Assert.Equal("10", Session.Value(race, "CameraFollow.height"));
			Assert.Equal("True", Session.Value(race, "GameObject.activeSelf"));
			Assert.Equal("2", Session.Value(race, "CarRun.current_lap"));
			// After 560 frames, every car's wheel has turned away from the identity rotation.
			Assert.All(cars, c => Assert.True(c.GetComponentInChildren<WheelController>().transform.localRotation != Quaternion.identity));

			// A touch held on the left (x 100) gives h_input -1, and the same finger dragged to x
			// 1200 gives 1. It is released so later frames run without steering.
			Assert.Equal("-1", Session.Value(s.Do("down 100 360\nshow Player\n"), "CarRun.h_input"));
			Assert.Equal("1", Session.Value(s.Do("move 1200 360\nshow Player\n"), "CarRun.h_input"));
			s.Do("up 1200 360\n");

			// one opponent put in the infield, another stopped dead: both are put back on the track
			CarRun cut = cars.First(c => c.name == "Opponent2"), stuck = cars.First(c => c.name == "Opponent3");
			// The reset counts are recorded before the two opponents are disturbed, so each check
			// expects exactly one more reset.
			int cut_resets = cut.resets_required_this_race, stuck_resets = stuck.resets_required_this_race;
			cut.transform.position = Vector3.zero;
			stuck.acceleration = 0;
			stuck._rigid_body.velocity = Vector3.zero;
			s.Do("frames 2\n");
			Assert.Equal(cut_resets + 1, cut.resets_required_this_race);
			// Within 2 frames the cut car is counted as reset and moved more than 6 units from the
			// origin where it was put.
			Assert.True(cut.transform.position.magnitude > 6f);
			// The stopped car is only checked after 110 more frames, 112 in all, since its reset
			// is not expected within the first 2.
			s.Do("frames 110\n");
			Assert.Equal(stuck_resets + 1, stuck.resets_required_this_race);

			ToRace(s, CarsNames.GOGANS_CROC, true);
			string[] tilt = s.Do(UP + "tilt -0.5\nframes 2\nshow Player\nshow B_Left\n");
			// With the accelerometer chosen, a tilt of -0.5 goes into h_input unchanged, and the
			// last shown B_Left is inactive.
			Assert.Equal("-0.5", Session.Value(tilt, "CarRun.h_input"));
			Assert.Equal("False", Session.Value(tilt, "GameObject.activeSelf"));
		}
	}

	[Fact]
	public void ThreeLapsEndTheRaceThenTheStarsWonWaitOnTheMapAndTheGarageKeepsTheCar()
	{
		using (Session s = new Session())
		{
			// with no steering the opponents finish ahead
			ToRace(s, CarsNames.MONSTER_RED);
			s.Do(DOWN);
			// This waits at most 25 × 100 = 2500 frames for the end panel.
			s.Until("frames 100\n", "animation GUI/EndPanel: EndRaceSingle", 25);
			string[] end = s.Do("show PlayerData\n");
			Assert.NotEqual("1", Session.Value(end, "PlayerData.last_position_reach"));
			// Clearing the pending stars makes the second race's count start from zero.
			Session.Find<PlayerData>().save.stars_ready_to_add = 0;
			// held left, the car keeps to the inner lane and takes the boost pad each lap: first
			ToRace(s, CarsNames.MONSTER_RED);
			CarRun player = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();
			end = s.Do(DOWN + "down 100 360\nframes 1600\nup 100 360\nshow Main Camera\nshow PlayerData\n");
			Assert.Contains("animation GUI/EndPanel: EndRaceSingle", end);
			Assert.Contains("sound Player: boost", end);
			Assert.Equal("True", Session.Value(end, "CameraEndRace.enabled"));
			Assert.Equal("1", Session.Value(end, "PlayerData.last_position_reach"));
			// Session.ToRace sets bonus_rewards_for_race to {3, 2, 1, 0}, so first place adds 3 to
			// the stars picked up on the track.
			int won = player.stars_collected + 3;
			Assert.Equal(won.ToString(), Session.Value(end, "PlayerData.save.stars_ready_to_add"));
			Assert.Equal("text GUI/EndPanel/Single/Stars: " + won, end.Last(l => l.StartsWith("text GUI/EndPanel/Single/Stars: ")));

			string[] menu = s.Do("click B_Home\nframes 300\nclick B_Photo_close\nframes 500\nshow PlayerData\n");
			Assert.Contains("scene loaded: MainMenu", menu);
			// The track map shows at most 5 stars, so a win worth 7 prints 5.
			Assert.Contains("text GUI_SelectTrack/Star_Number_txt: " + System.Math.Min(won, 5), menu);
			// Once the map has shown them, the pending stars are back to 0.
			Assert.Equal("0", Session.Value(menu, "PlayerData.save.stars_ready_to_add"));
			Assert.Equal("4", Session.Value(s.Do("click Button_back_st\nframes 300\nshow Garage\n"), "CarSelection.selected_car"));
		}
	}

	// ---------------------------------------------------------------- rules
	static void SetT(CarRun car, float t)
	{
		// The three fields get t, t + inc and t + 2 × inc in that order, one increment apart. For
		// example, t 0.5 with an increment of 0.01 gives 0.5, 0.51 and 0.52. Reflection is needed
		// because the fields are private.
		foreach (string f in new[] { "t_point_prev", "t_point_cur", "t_point_next" })
		{
			typeof(CarRun).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(car, t);
			t += car.GetTIncrement();
		}
	}

	[Fact]
	public void PositionHandicapInFrontOfAndLapWrapRules()
	{
		using (Session s = new Session())
		{
			PlayerData pd = ToRace(s, CarsNames.GOGANS_CROC);
			RaceLogic race = Object.FindObjectOfType<RaceLogic>();
			// Index 0 is the player and 1 to 3 are the opponents. The assertions below depend on
			// that order.
			CarRun[] cars = new[] { "Player", "Opponent1", "Opponent2", "Opponent3" }.Select(n => GameObject.Find(n).GetComponent<CarRun>()).ToArray();

			// lap first, then t; on the same lap and t, exactly one of two cars side by side is in front
			cars[1].current_lap = 2;
			SetT(cars[2], 0.5f);
			// Opponent1 is on lap 2, so it leads whatever the spline position. It even leads
			// Opponent2, whose t is 0.5.
			Assert.True(cars[1].IsRacerInFrontOf(cars[0]) && !cars[0].IsRacerInFrontOf(cars[1]));
			Assert.True(cars[1].IsRacerInFrontOf(cars[2]));
			Assert.True(cars[2].IsRacerInFrontOf(cars[3]) && !cars[3].IsRacerInFrontOf(cars[2]));
			// The player and Opponent3 share lap and t, so NotEqual requires exactly one of them
			// to be in front.
			Assert.NotEqual(cars[0].IsRacerInFrontOf(cars[3]), cars[3].IsRacerInFrontOf(cars[0]));
			// on one sample, the car further along the track is in front, both being ahead of the origin
			SetT(cars[0], 0.25f);
			SetT(cars[3], 0.25f);
			SplineTrack track = Object.FindObjectOfType<SplineTrack>();
			Vector3 at = track.GetTrackPoint(cars[0].GetCurrentTOnSpline());
			Vector3 along = track.GetTrackDirection(cars[0].GetCurrentTOnSpline() + cars[0].GetTIncrement());
			// The direction is flattened to the ground plane and normalized, and origin is the
			// track point's projection on it. Each car's projection is then origin plus (k minus
			// origin), which equals k: 2 for the player and 0.5 for Opponent3, both positive.
			along = new Vector3(along.x, 0, along.z).normalized;
			float origin = Vector3.Dot(new Vector3(at.x, 0, at.z), along);
			cars[0].transform.position = at + along * (2f - origin);
			cars[3].transform.position = at + along * (0.5f - origin);
			Assert.True(cars[0].IsRacerInFrontOf(cars[3]) && !cars[3].IsRacerInFrontOf(cars[0]));

			// the player is ahead of Opponent3 only: third; the opponents' speed against the distance
			SetT(cars[2], 0f);
			cars[2].current_lap = 2;
			cars[3].current_lap = 0;
			// With max speed 10, modifier 1.5 and bounds of 5 in front and 1 behind, the speeds
			// follow from distance. Opponent1, 30 ahead, drops to 10 × 0.7 × 1.5 = 10.5.
			// Opponent2, 3 ahead, stays at 10. Opponent3, 3 behind, rises to 10 × 1.2 × 1.5 = 18.
			race.AI_max_speed = 10;
			race.AI_no_handicap_distance_in_front = 5;
			race.AI_no_handicap_distance_back = 1;
			pd.current_difficulty_modifier = 1.5f;
			cars[1].transform.position = cars[0].transform.position + new Vector3(0, 0, 30);
			cars[2].transform.position = cars[0].transform.position + new Vector3(0, 0, 3);
			cars[3].transform.position = cars[0].transform.position - new Vector3(0, 0, 3);
			Assert.Equal(3, race.UpdatePlayerPosition());
			Assert.Equal(10 * 0.7f * 1.5f, cars[1].max_speed, 3);
			Assert.Equal(10f, cars[2].max_speed, 3);
			Assert.Equal(10 * 1.2f * 1.5f, cars[3].max_speed, 3);

			// the lap wraps where t passes 1; the wrap into lap 4 ends the race
			s.Do(UP);
			SetT(cars[0], 0.995f - cars[0].GetTIncrement());
			cars[0].transform.position = cars[0].GetNextPointOnSpline();
			string[] wrap = s.Do("frames 1\n");
			Assert.Equal(2, cars[0].current_lap);
			// After the wrap the lap is 2 and t restarts below one increment.
			Assert.True(cars[0].GetCurrentTOnSpline() < cars[0].GetTIncrement());
			Assert.Contains("text GUI/HUD_Single/Lap: 2", wrap);
			// The same wrap from lap 3 into lap 4 ends the race within one frame.
			cars[0].current_lap = 3;
			SetT(cars[0], 0.995f - cars[0].GetTIncrement());
			cars[0].transform.position = cars[0].GetNextPointOnSpline();
			Assert.Contains("animation GUI/EndPanel: EndRaceSingle", s.Do("frames 1\n"));
			Assert.True(Object.FindObjectOfType<UIController>().race_is_finished);
		}
	}

	[Fact]
	public void StarsWonAreTheCollectedOnesPlusThePositionsBonus()
	{
		using (Session s = new Session())
		{
			PlayerData pd = ToRace(s, CarsNames.GOGANS_CROC);
			UIController ui = Object.FindObjectOfType<UIController>();
			CarRun player = GameObject.Find("Player").GetComponent<CarRun>();
			int[] bonus = { 3, 2, 1, 0 };
			player.stars_collected = 2;
			// Positions 1 to 4 pay 2 collected stars plus bonus[position - 1]; position 3, for
			// example, adds 2 + 1 = 3. The fifth pass reports position 2 with the list {3}, so
			// only the 2 collected stars are added.
			for (int position = 1; position <= 5; position++)
			{
				// the fifth: a bonus list shorter than the position gives no bonus
				pd.bonus_rewards_for_race = position < 5 ? bonus : new[] { 3 };
				// Stars pile up across RaceEnd calls, so each pass compares the gain against the
				// count before it.
				int before = pd.save.stars_ready_to_add;
				ui.UpdatePlayerPosition(position < 5 ? position : 2);
				ui.RaceEnd();
				Assert.Equal(position < 5 ? position : 2, pd.last_position_reach);
				Assert.Equal(position < 5 ? 2 + bonus[position - 1] : 2, pd.save.stars_ready_to_add - before);
			}
		}
	}
}

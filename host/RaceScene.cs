// The race scene, registered under each track's track_name: a ring track on a ground box, the Player
// car and three opponents, RaceLogic with the start mini-games, the cameras, the track items and the
// race GUI, with what the race scripts look up.
using UnityEngine;
using UnityEngine.UI;
using B = Host.Build;

namespace Host
{
	public static class RaceScene
	{
		// The track: a ring round the origin, driven counterclockwise seen from above (t = angle / 360).
		const float R_IN = 6.5f, R_OUT = 11.5f, WIDTH = R_OUT - R_IN;

		static Vector3 At(float deg, float r, float y = 0f)
		{
			float a = deg * Mathf.Deg2Rad;
			return new Vector3(r * Mathf.Cos(a), y, r * Mathf.Sin(a));
		}

		// Facing along the track at that angle.
		static Quaternion Along(float deg)
		{
			float a = deg * Mathf.Deg2Rad;
			return Quaternion.LookRotation(new Vector3(-Mathf.Sin(a), 0f, Mathf.Cos(a)));
		}

		static Material Mat(string name)
		{
			return new Material(Shader.Find("Standard")) { name = name };
		}

		static GameObject Place(GameObject go, float deg, float r, float y)
		{
			go.transform.position = At(deg, r, y);
			go.transform.rotation = Along(deg);
			return go;
		}

		public static void Build()
		{
			Track();

			// The cars abreast just behind the start line; the visuals come from the car prefabs.
			float[] lanes = { 0.375f, 0.125f, 0.625f, 0.875f };
			for (int i = 0; i < lanes.Length; i++)
				Car(i == 0 ? "Player" : "Opponent" + i, i == 0 ? "Player" : "Opponent", R_IN + WIDTH * lanes[i]);

			// RaceLogic and its start mini-games (the chosen one is enabled by RaceLogic.Start).
			GameObject logic = B.Go("RaceLogic");
			RaceLogic race = logic.Add<RaceLogic>();
			race.ghost_material = Mat("ghost");
			// The ring is small: past a few units the opponents' speed follows the player's position.
			race.AI_no_handicap_distance_in_front = 5f;
			race.AI_no_handicap_distance_back = 5f;
			race.shadow = B.Go("Shadow").Off();
			race.shadow.Add<MeshRenderer>().sharedMaterial = Mat("shadow");
			StartMinigamePullback pullback = logic.Add<StartMinigamePullback>();
			pullback.max_pull_distance_car = 3f;
			pullback.screen_drag_distance = 200f;
			pullback.enabled = false;
			StartMinigamePush push = logic.Add<StartMinigamePush>();
			push.screen_drag_distance = 200f;
			push.enabled = false;
			StarterMinigameStartertap tap = logic.Add<StarterMinigameStartertap>();
			tap.screen_drag_distance = 200f;
			tap.item_colors = new Material[13];
			for (int i = 0; i < tap.item_colors.Length; i++)
				tap.item_colors[i] = Mat("pin_" + (CarsNames)i);
			tap.enabled = false;
			StartMinigamePlane plane = logic.Add<StartMinigamePlane>();
			plane.screen_drag_distance = 200f;
			plane.enabled = false;

			// The props of the mini-games, placed by their scripts.
			B.Go("Starter_pullback").Add<MeshRenderer>().sharedMaterial = Mat("starter_strip");
			GameObject pin = B.Go("Starter_pin");
			pin.Add<MeshRenderer>().sharedMaterial = Mat("pin");
			pin.States(Art.Clip("StarterPin", 1f));
			// The pin stands behind the car (it faces back), so a tap through it hits the pin first.
			pin.Box(new Vector3(2f, 3f, 1f), new Vector3(0f, 1.5f, 1.8f));
			// The plane's flight, in the spline's space (turned to face back from the car): from
			// high behind the car down to it.
			B.Go("Starter_plane_spline").Add<BezierSpline>().points = new[] {
				new Vector3(0, 8, 20), new Vector3(4, 6, 14), new Vector3(-4, 3, 8), new Vector3(0, 2, 4) };

			// The follow camera, which also circles the car at the end.
			GameObject cam = Place(B.Go("Main Camera").Tag("MainCamera"), 0f, R_IN + WIDTH * lanes[0], 9f);
			cam.transform.position -= cam.transform.forward * 6f;
			cam.Add<Camera>();
			CameraFollow follow = cam.Add<CameraFollow>();
			follow.turbo_distance_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(1f, 0f));
			follow.turbo_additional_distance = 3f;
			cam.Add<CameraEndRace>();

			GameObject mapper = B.Go("XUP_ShadowMapper");
			XUP_ShadowMapper shadows = mapper.Add<XUP_ShadowMapper>();
			shadows.mapping_cam = B.Go<Camera>("ShadowCamera", mapper);
			// The shaders' fog and global parameters.
			B.Go("XUP_Shaders").Add<XUP_Shaders>();

			Items();
			Gui();
		}

		static void Track()
		{
			GameObject ground = B.Go("Ground", null, new Vector3(0f, -1.05f, 0f)).Tag("Track");
			ground.Box(new Vector3(200f, 2f, 200f));

			GameObject go = B.Go("Track");
			SplineTrack track = go.Add<SplineTrack>();
			track.splines = new[] { Edge("Spline_left", go, R_IN), Edge("Spline_right", go, R_OUT) };
			track.walls_height = 1f;
			// Samples 10 degrees apart: the cars aim one sample ahead, so a car can keep to the inner lane
			// without the auto-correction pulling it back to the middle.
			track.sampling_points_num = 36;
			for (int i = 0; i < 2; i++)
			{
				GameObject wall = B.Go("Wall", go);
				wall.Add<MeshFilter>();
				wall.Add<MeshCollider>();
			}
		}

		// A circle of four cubic curves from angle 0, closing on its first point.
		static BezierSpline Edge(string name, GameObject parent, float r)
		{
			const float k = 0.5523f;
			Vector3[] p = new Vector3[13];
			for (int i = 0; i < 4; i++)
			{
				float a = 90f * i;
				p[3 * i] = At(a, r);
				p[3 * i + 1] = At(a, r) + Along(a) * Vector3.forward * (k * r);
				p[3 * i + 2] = At(a + 90f, r) - Along(a + 90f) * Vector3.forward * (k * r);
			}
			p[12] = p[0];
			BezierSpline s = B.Go<BezierSpline>(name, parent);
			s.points = p;
			return s;
		}

		static void Car(string name, string tag, float r)
		{
			GameObject car = Place(B.Go(name).Tag(tag), -1.5f, r, 0f);
			car.Add<Rigidbody>();
			// From the pivot (on the track, just over the ground box) into the ground box, also from
			// one unit up where ResetVehicle puts the car.
			car.Box(new Vector3(1f, 2.2f, 2f), new Vector3(0f, -0.5f, 0f));
			CarRun run = car.Add<CarRun>();
			run.max_speed = 6f;
			run.acceleration = 300f;
			run.rotation_speed = 120f;
			run.steer_curve = new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(1f, 1f));
			car.Add<ShadowUnderCar>().height_offset = 0.05f;
			if (tag == "Player")
				car.Add<PlayerInput>();
			AudioSource engine = car.Add<AudioSource>();
			engine.clip = Art.Audio("engine_loop", 2f);
			engine.loop = true;
			car.Add<AudioSource>().clip = Art.Audio("boost", 1f);
		}

		static void Items()
		{
			Material star_mat = Mat("star");
			foreach (float deg in new[] { 30f, 50f, 140f, 160f, 290f, 330f })
			{
				GameObject star = B.Go("Star", null, At(deg, (R_IN + R_OUT) * 0.5f, 0.8f));
				SphereCollider sphere = star.Add<SphereCollider>();
				sphere.isTrigger = true;
				sphere.radius = 0.7f;
				star.Add<MeshRenderer>().sharedMaterial = star_mat;
				star.Add<PickUpAbleItem>();
				B.Go<ParticleSystem>("pfx_star", star);
			}

			// Pads and triggers span the track's width and height (a car's ray down to the ground
			// starts inside them).
			Vector3 across = new Vector3(WIDTH + 1f, 2f, 1f), center = new Vector3(0f, 0.5f, 0f);
			float mid_radius = (R_IN + R_OUT) * 0.5f;
			// The boost pad covers the inner lane only, off the opponents' line: a car has to steer onto it.
			GameObject boost = Place(B.Go("SpeedBoostPad"), 90f, R_IN + 0.8f, 0f);
			boost.Box(new Vector3(1.6f, 2f, 1f), center, true);
			boost.Add<SpeedBoostPad>();

			GameObject stunt = Place(B.Go("StuntPad_start"), 200f, mid_radius, 0f);
			stunt.Box(across, center, true);
			stunt.Add<StuntPad>();
			stunt = Place(B.Go("StuntPad_end"), 218f, mid_radius, 0f);
			stunt.Box(across, center, true);
			stunt.Add<StuntPad>().is_start_point = false;

			GameObject cam_trigger = Place(B.Go("CameraTrigger"), 270f, mid_radius, 0f);
			cam_trigger.Box(across, center, true);
			cam_trigger.Add<CameraTrigger>().height = 10f;

			// A wall box on the outer (right) edge.
			GameObject wall = Place(B.Go("WallBox"), 180f, R_OUT - 0.5f, 0f);
			wall.Box(new Vector3(2f, 2f, 4f), center);
			wall.Add<WallBounce>().left_wall = false;

			// The infield: a car that cuts across it is put back on the track.
			B.Go("ResetZone").Box(new Vector3(8f, 3f, 8f), center, true)
				.gameObject.Add<ResetVehicleCollider>();

			GameObject board = B.Go("Billboard", null, At(315f, R_OUT + 3f, 2f));
			board.Add<MeshRenderer>().sharedMaterial = Mat("billboard");
			board.Add<Billboard>();
			board.Add<XUP_FieldAnim>();
			board.Add<XUP_Expression>();
		}

		static void Gui()
		{
			GameObject gui = B.Go("GUI");
			gui.Add<Canvas>();
			gui.Add<UIController>();

			B.Go<Image>("B_Left", gui);
			B.Go<Image>("B_Right", gui);

			GameObject single = B.Go("HUD_Single", gui);
			B.Text("Position", single);
			B.Text("Lap", single);
			B.Text("Stars", single);
			GameObject multi = B.Go("HUD_Multi", gui);
			B.Text("Name", multi);
			B.Go<RawImage>("Avatar", multi);
			B.Text("Time", multi);

			GameObject turn = B.Go("TurnPopup", gui);
			turn.States(Art.Clip("TurnEnter", 1f), Art.Clip("TurnExit", 0.5f));
			B.Text("Name", turn);
			B.Go<RawImage>("Avatar", turn);

			// The in-race options panel: the pause button opens and closes it.
			GameObject panel = B.Go("Options", gui);
			OptionsController options = panel.Add<OptionsController>();
			options.is_in_game = true;
			panel.States(Art.Clip("GoToOptions", 0.5f), Art.Clip("ExitOptions", 0.5f));
			MenuScene.MultiButton("B_Sound", panel, options.ToggleAudio, "sound_on", "sound_off");
			MenuScene.MultiButton("B_Controls", panel, options.ToggleControls, "controls_buttons", "controls_accelerometer");
			B.Button("B_Options_Home", panel, options.GoToHome);
			B.Button("B_Pause", gui, options.OpenOptions);

			// The end panel: its clips' events call LinkEndRace.
			GameObject end = B.Go("EndPanel", gui);
			end.Anim(Art.Clip("EndRaceSingle", 1f, Art.Event("CallStarsCounterStart", 0.5f)),
				Art.Clip("EndRaceMulti", 1f, Art.Event("CallFinalTimer", 0.5f)));
			end.Add<LinkEndRace>();
			GameObject end_single = B.Go("Single", end);
			B.Text("Stars", end_single);
			B.Text("Position", end_single);
			GameObject end_multi = B.Go("Multi", end);
			for (int i = 1; i <= 2; i++)
			{
				B.Text("Name_" + i, end_multi);
				B.Text("Time_" + i, end_multi);
				B.Go<Image>("Winner_" + i, end_multi);
			}
			// Home from the end panel keeps the race's photo (GoToHome, the pause panel's way home, drops it).
			B.Button("B_Home", end, () => Object.FindObjectOfType<AudioController>().PlayRandomClickSfx(),
				() => Object.FindObjectOfType<PlayerData>().LoadScene("MainMenu"));

			GameObject tutorial = B.Go("Tutorial", gui);
			tutorial.States(Art.Clip("Left", 1f), Art.Clip("Right", 1f), Art.Clip("stop", 0.1f));
			tutorial.Add<Tutorial>();
			B.Go<RectTransform>("Tutorial_touch", gui).gameObject
				.States(Art.Clip("drag_up", 1f), Art.Clip("drag_down", 1f), Art.Clip("tap", 1f));
		}
	}
}

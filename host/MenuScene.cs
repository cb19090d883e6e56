// The "MainMenu" scene: menu camera and its destinations, main menu, options, user selection, camera
// permission, parental control, garage, track map and photo screen, with what the scripts look up.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B = Host.Build;

namespace Host
{
	public static class MenuScene
	{
		// The map's 36 tracks.
		public static readonly string[] TrackNames = Enumerable.Range(1, 36).Select(n => "Track_" + n).ToArray();

		// Where things stand (world space): the garage row of CarSelection (x -320, z from -65 every 2),
		// the track pins (zigzagging up the map, 10 apart), and the camera poses looking at them.
		public static readonly Vector3 MainMenuPos = new Vector3(0, 3, -20);
		/// <summary>
		/// Six units east of the garage row (x -320), at the first car's z; the yaw of 270 set
		/// below turns the camera toward -x, onto the row.
		/// </summary>
		public static readonly Vector3 GaragePos = new Vector3(-314, 1.5f, -65);
		/// <summary>
		/// x = 15 * (2 - |i % 4 - 2|) gives 0, 15, 30, 15 for i = 0..3, then repeats; z = 100 + 10
		/// * i, so Track_1 sits at (0, 0, 100) and Track_36 (i = 35) at (15, 0, 450).
		/// </summary>
		public static readonly Vector3[] TrackPos = Enumerable.Range(0, TrackNames.Length).Select(i => new Vector3(15 * (2 - System.Math.Abs(i % 4 - 2)), 0, 100 + 10 * i)).ToArray();
		/// <summary>
		/// Added to a pin's position to get a pose above and behind it: for Track_1 that is (0, 30,
		/// 80).
		/// </summary>
		public static readonly Vector3 TrackCamOffset = new Vector3(0, 30, -20);
		public static readonly Vector3 PhotoPos = new Vector3(0, 3, -40);

		/// <summary>
		/// The camera poses and camera come first, then the canvases whose buttons call into that
		/// camera; the canvases are handed to the camera only at the end.
		/// </summary>
		public static void Build()
		{
			// Destinations of the menu camera.
			Transform pos_menu = B.Go("POS_MainMenu", null, MainMenuPos).transform;
			pos_menu.rotation = Quaternion.Euler(10, 0, 0);
			Transform pos_car = B.Go("POS_SelectCar", null, GaragePos).transform;
			pos_car.rotation = Quaternion.Euler(10, 270, 0);
			// From 30 up and 20 back, a pitch of 55 degrees aims close to the first pin (aiming
			// straight at it would take about 56).
			Transform pos_track = B.Go("POS_SelectTrack", null, TrackPos[0] + TrackCamOffset).transform;
			pos_track.rotation = Quaternion.Euler(55, 0, 0);
			Transform pos_photo = B.Go("POS_Photo", null, PhotoPos).transform;
			pos_photo.rotation = Quaternion.Euler(10, 0, 0);

			// Menu camera: it starts on the main menu's pose.
			GameObject guide = B.Go("CameraGuide", null, MainMenuPos);
			guide.transform.rotation = pos_menu.rotation;
			// Tagged MainCamera and made a child of CameraGuide, so it follows the guide's
			// position and rotation.
			B.Go<Camera>("Main Camera", guide).gameObject.Tag("MainCamera");
			MenuCameraController cam = guide.Add<MenuCameraController>();
			cam.speed_factor = 4f;
			cam.snap_threshold = 0.5f;
			cam.min_coords_pan_bound = new Vector2(-10, 70);
			// The second coordinate is set from the pins' z, with 10 to spare at each end:
			// Track_1's camera z is 80, and 80 - 10 gives the 70 above; Track_36's is 450 - 20 =
			// 430, and 430 + 10 gives 440.
			cam.max_coords_pan_bound = new Vector2(40, TrackPos[TrackPos.Length - 1].z + TrackCamOffset.z + 10);
			cam.map_drag_speed = 0.02f;
			cam.pan_inertia_friction = 100f;
			cam.selection_pfx = B.Go<ParticleSystem>("Selection_pfx");
			cam.main_menu_destination = pos_menu;
			cam.select_car_destination = pos_car;
			cam.select_track_destination = pos_track;
			cam.photo_destination = pos_photo;

			DeviceCamera device_camera = B.Go<DeviceCamera>("DeviceCamera");
			// 64 by 48 pixels, with a 24-bit depth buffer.
			device_camera._render_texture = new RenderTexture(64, 48, 24) { name = "photo_render_texture" };

			GameObject main_menu = MainMenu(cam);
			ParentalControl();
			GameObject car_gui = Garage();
			GameObject track_gui = TrackMap(cam);
			GameObject photo_gui = Photo(cam, device_camera);

			// These are set only after the canvases are built. The ToGarage and photo-close
			// lambdas read these fields when clicked, not when added, so the earlier wiring still
			// sees them.
			cam.main_menu_gui = main_menu;
			cam.select_car_gui = car_gui;
			cam.select_track_gui = track_gui;
			cam.photo_gui = photo_gui;

			MenuCharacters();
		}

		static GameObject Canvas(string name)
		{
			GameObject go = B.Go(name);
			// Each menu canvas starts with its Canvas disabled, so nothing is drawn; the object
			// itself stays active.
			go.Add<Canvas>().enabled = false;
			return go;
		}

		/// <summary>
		/// One new blank sprite for each name, in order; a repeated name gives two separate
		/// sprites.
		/// </summary>
		static Sprite[] Sprites(params string[] names)
		{
			Sprite[] s = new Sprite[names.Length];
			for (int i = 0; i < names.Length; i++)
				s[i] = Art.Sprite(names[i]);
			return s;
		}

		// A button stepping through the images (also the race's options panel).
		internal static MultiImageButton MultiButton(string name, GameObject parent, UnityEngine.Events.UnityAction action, params string[] images)
		{
			// The action goes on onClick, and MultiImageButton sits on the same object as the
			// Button and its Image.
			Button b = B.Button(name, parent, action);
			MultiImageButton m = b.gameObject.Add<MultiImageButton>();
			m.images = Sprites(images);
			// images must not be empty: with no names, images[0] throws here.
			b.GetComponent<Image>().sprite = m.images[0];  // the button shows its first image
			return m;
		}

		// The camera moves to the garage, with its swoosh.
		static void ToGarage(MenuCameraController cam)
		{
			// The next GUI is set before the destination, and both are read from fields that Build
			// fills in.
			cam.SetNextGui(cam.select_car_gui);
			cam.SetDestination(cam.select_car_destination);
			// This lookup runs when the button is clicked; BootScene puts AudioController on the
			// PlayerData object, so that scene must already be built for the lookup to find one.
			Object.FindObjectOfType<AudioController>().PlaySound(SoundsNames.CAMERA_SWOOSH);
		}

		// ------------------------------------------------------------------ main menu
		static GameObject MainMenu(MenuCameraController cam)
		{
			GameObject gui = Canvas("GUI_MainMenu");
			// Eight half-second Animator states named after their clips, in Go/Exit pairs for the
			// panels built below.
			gui.States(Art.Clip("GoToCameraPermission", 0.5f), Art.Clip("ExitCameraPermission", 0.5f),
				Art.Clip("GoToOptions", 0.5f), Art.Clip("ExitOptions", 0.5f), Art.Clip("GoToUserSelect", 0.5f),
				Art.Clip("ExitUserSelect", 0.5f), Art.Clip("GoToMultiplayerLock", 0.5f), Art.Clip("ExitMultiplayerLock", 0.5f));
			// The three scripts share the GUI_MainMenu object, so its buttons can bind to their
			// methods straight away.
			OptionsController options = gui.Add<OptionsController>();
			UserSelection users = gui.Add<UserSelection>();
			CameraPermissionPopup permission = gui.Add<CameraPermissionPopup>();

			GameObject login = B.Button("B_Login", gui, users.Login).gameObject;
			B.Go<RawImage>("image", login);
			B.Text("text", B.Go("banner", login), "Login");
			// Listeners run in the order added: the single-player mode is set before the camera
			// heads to the garage.
			B.Button("SinglePlayer", gui, options.SetSinglePlayer, () => ToGarage(cam));
			// Multiplayer does not go to the garage here; its second listener is StartMultiplayer,
			// and the confirm button below is the one that calls ToGarage.
			GameObject multi = B.Button("MultiPlayer", gui, options.SetMultiPlayer, users.StartMultiplayer).gameObject;
			B.Go<Image>("Multiplayer_lock", multi);
			B.Button("B_Options", gui, options.OpenOptions);
			B.Text("Text", B.Button("B_TermsConditions", gui, options.OpenTermsAndConditions).gameObject, "Terms");

			GameObject panel = B.Go("Options", gui);
			MultiButton("B_Sound", panel, options.ToggleAudio, "sound_on", "sound_off");
			MultiButton("B_Controls", panel, options.ToggleControls, "controls_buttons", "controls_accelerometer");
			// one image a language of the localization file, named by its code (the header's columns after "key")
			string header = Resources.Load<TextAsset>("Localization").text.Split('\n')[0].TrimEnd('\r');
			// The file needs at least one column besides key, or MultiButton has no first image to
			// show.
			MultiButton("B_Language", panel, options.ChangeLanguage, System.Array.FindAll(header.Split('\t'), c => c != "key"));
			B.Button("B_Close_Options", panel, options.CloseOptions);

			GameObject lock_popup = B.Go("Multiplayer_Lock_popup", gui);
			B.Text("text", lock_popup);
			B.Button("B_Close_Multiplayer_Lock", lock_popup, users.CloseMultiPlayerLockPopup);

			// User selection: the panel of user buttons, and the two template buttons (UserButton1/2,
			// spacing 200) in user_selection_popup, which UserSelection hides after measuring them.
			GameObject user_sel = B.Go("UserSelection", gui);
			users.text_Title = B.Text("Title", user_sel);
			B.Go<RectTransform>("UsersPanel", user_sel);
			// Confirm closes the selection and then moves the camera to the garage, in that order.
			users.confirm_but = B.Button("B_Confirm_Users", user_sel, users.CloseUserSelection, () => ToGarage(cam)).gameObject;
			B.Button("B_Close_UserSelection", user_sel, users.CloseUserSelection);
			users.user_selection_popup = B.Go("User_templates", user_sel);
			B.Go("UserButton1", users.user_selection_popup, new Vector3(100, 0, 0));
			B.Go("UserButton2", users.user_selection_popup, new Vector3(300, 0, 0));
			users.user_button_prefab = UserButtonPrefab();

			GameObject perm = B.Go("Camera_permission_popup", gui);
			B.Text("camera_permission_text1", perm);
			B.Text("camera_permission_text2", perm);
			B.Button("B_Camera_permission_ok", perm, permission.ClosePermissionPopup);
			return gui;
		}

		// A user button: RawImage avatar and Button on the root, the name Text and the check Image as children.
		static GameObject UserButtonPrefab()
		{
			// The new root becomes a prefab before its components are added, as CarPrefabs does
			// for the cars.
			GameObject button = Engine.MakePrefab(B.Go("UserButton"));
			button.Add<RawImage>();
			button.Add<Button>();
			B.Text("name", button);
			B.Go<Image>("check", button);
			return button;
		}

		static void ParentalControl()
		{
			GameObject gui = Canvas("GUI_ParentalControl");
			// This is a legacy Animation with playAutomatically off, unlike the main menu's
			// Animator states, so neither clip runs until called by name.
			gui.Anim(Art.Clip("ParentalControlEnter", 0.5f), Art.Clip("ParentalControlExit", 0.5f));
			B.Text("Text", gui);
			// Nothing keeps a reference to this canvas, and Build never hands it to the camera.
			gui.Add<ParentalControlCheck>();
		}

		// ------------------------------------------------------------------ garage
		static GameObject Garage()
		{
			GameObject gui = Canvas("GUI_SelectCar");
			B.Go<Image>("Lock", gui);
			B.Text("Select_car_text", B.Go<Image>("Button_select_car", gui).gameObject);
			B.Text("Select_car_text_multiplayer", B.Go<Image>("Button_select_car_multiplayer", gui).gameObject);
			GameObject turn = B.Go("UserTurn", gui);
			// The Animator that States adds here is the one read into turn_anim below, so this
			// line must come first.
			turn.States(Art.Clip("TurnEnter", 1f), Art.Clip("TurnExit", 0.5f));

			GameObject root = B.Go("Garage");
			CarSelection garage = root.Add<CarSelection>();
			garage.user_avatar_img = B.Go<RawImage>("avatar", turn);
			garage.user_name = B.Text("name", turn);
			garage.turn_anim = turn.GetComponent<Animator>();
			garage.drag_speed = 0.02f;
			garage.snap_speed = 5f;
			garage.locked_car_material = new Material(new Shader("Locked")) { name = "locked_car" };
			B.Button("Button_back", gui, garage.BackButton);

			// Enum.GetNames orders names by value, so index i names (CarsNames)i only while the
			// values run 0, 1, 2 with no gaps.
			string[] names = System.Enum.GetNames(typeof(CarsNames));
			garage.cars = new GameObject[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				// z = -65 + 2 * i puts the first car at z -65 and the car at index 12 at z -41, a
				// row along z at x -320.
				GameObject car = B.Go("Car_" + names[i], root, new Vector3(-320, 0.39f, -65 + 2 * i));
				// A 1.6 by 1 by 1.6 box raised by 0.5, so it spans local y 0 to 1.
				car.Box(new Vector3(1.6f, 1f, 1.6f), new Vector3(0, 0.5f, 0));
				garage.cars[i] = car;
				GameObject model = Model("model", car, "car_" + names[i]);
				model.Add<CarSelectionContainer>().this_car_name = (CarsNames)i;
				// car_selection_in is added first, so it is the default clip for Play().
				model.Anim(Art.Clip("car_selection_in", 0.5f), Art.Clip("car_selection_out", 0.5f),
					Art.Clip("car_selection_idle1", 1f), Art.Clip("car_selection_idle2", 1f), Art.Clip("car_selection_idle3", 1f),
					Art.Clip("car_selection_idle4", 1f), Art.Clip("car_selection_idle5", 1f));
			}
			return gui;
		}

		// An object with a mesh renderer child "body" of its own material.
		static GameObject Model(string name, GameObject parent, string material)
		{
			GameObject model = B.Go(name, parent);
			GameObject body = B.Go("body", model);
			body.Add<MeshFilter>().sharedMesh = new Mesh { name = material };
			body.Add<MeshRenderer>().sharedMaterial = new Material(new Shader("Diffuse")) { name = material };
			return model;
		}

		// ------------------------------------------------------------------ track map
		static GameObject TrackMap(MenuCameraController cam)
		{
			GameObject gui = Canvas("GUI_SelectTrack");
			gui.Anim(Art.Clip("SelectTrackStarExit", 0.5f));
			GameObject spot = B.Go("SPOT", gui);
			B.Text("text_1", spot);
			B.Text("text_2", spot);
			B.Text("text_3", spot);
			B.Text("_text_for_parent", spot);
			// b_download calls a static method of MKServices2015, so it needs no instance; its
			// label is a child Text.
			B.Text("_text", B.Button("b_download", spot, MKServices2015.OpenLogin).gameObject);
			B.Go<Image>("Star_Filler", gui);
			B.Go<Image>("Star_Filler_Small", gui);
			B.Text("Star_Number_txt", gui, "0");
			B.Text("Star_target_txt", gui, "0");
			B.Go<Image>("Star_counter", gui);
			B.Go<Image>("Star_counter_small", gui);

			GameObject map = B.Go("TrackMap");
			TrackSelection tracks = map.Add<TrackSelection>();
			// This is added only now because binding tracks.CloseMKAppAdvert needs the
			// TrackSelection, which exists only once the map is made.
			B.Button("b_close", spot, tracks.CloseMKAppAdvert);
			// Panning is turned off before the camera leaves for the garage; B_Photo_close turns
			// it back on.
			B.Button("Button_back_st", gui, () => cam.SetPannableZone(false), () => ToGarage(cam));

			// The controls popup asked before the first race.
			GameObject controls = B.Go("Controls_popup", gui);
			controls.Anim(Art.Clip("AssistedDrivePopupEnter", 0.5f));
			B.Text("txt_driving_mode", controls);
			// As a local function, it looks up OptionsController each time Choose runs, not when
			// the buttons are built.
			OptionsController options() => Object.FindObjectOfType<OptionsController>();
			void Choose(bool accelerometer)
			{
				options().SetControls(accelerometer);
				options().AnalyticsControlsChoice(accelerometer);
				// Index 1 is controls_accelerometer and 0 is controls_buttons, the order given to
				// B_Controls; GameObject.Find returns only an active object of that name.
				GameObject.Find("B_Controls").GetComponent<MultiImageButton>().SetNextImage(accelerometer ? 1 : 0);
				controls.SetActive(false);
			}
			B.Button("B_Controls_buttons", controls, () => Choose(false));
			B.Button("B_Controls_accelerometer", controls, () => Choose(true));

			// The first track open, each next one needs one star more; every fourth from the third to
			// the 31st shows and unlocks the next locked car (the first five are open, eight are locked).
			tracks.track_elements = new GameObject[TrackNames.Length];
			for (int i = 0; i < TrackNames.Length; i++)
			{
				GameObject element = B.Go("Track_element_" + (i + 1), map, TrackPos[i]);
				element.Box(new Vector3(6, 4, 6));
				element.Anim(Art.Clip("Cube_Locked", 0.5f), Art.Clip("Cube_Selected", 1f), Art.Clip("Cube_Unlocking", 1f));
				Model("Cube", element, "track_cube_" + (i + 1));
				B.Go<Image>("Lock", element);
				B.Text("text", B.Go<RectTransform>("Level_number", element).gameObject);
				TrackSelectionContainer container = element.Add<TrackSelectionContainer>();
				container.track_idx = i;
				container.track_name = TrackNames[i];
				// This runs from 1.00 for Track_1 up to 1.35 for Track_36.
				container.difficulty_multiplier = 1f + 0.01f * i;
				// Track_2 (i = 1) needs 5 stars and Track_36 (i = 35) needs 39.
				container.stars_required = i == 0 ? 0 : 4 + i;
				// Each track gets an array of its own.
				container.bonus_rewards = new[] { 3, 2, 1, 0 };
				tracks.track_elements[i] = element;
				// Only i = 2, 6, 10 … 30 get past this, eight tracks in all; the rest leave
				// car_obj unset.
				if (i % 4 != 2 || i > 30)
					continue;
				// i / 4 runs from 0 to 7 over those tracks, so Track_3 shows car 5 and Track_31
				// shows car 12.
				CarsNames car_name = (CarsNames)(5 + i / 4);
				// The car stands four units to the side of the pin, in the element's local space.
				GameObject unlock_car = B.Go("Unlock_car", element, new Vector3(4, 0, 0));
				GameObject model = Model("model", unlock_car, "car_" + car_name);
				model.Add<CarSelectionContainer>().this_car_name = car_name;
				model.Anim(Art.Clip("car_unlock", 1f));
				container.car_obj = unlock_car;
			}

			GameObject star = B.Go("LevelUnlockStar");
			// The clip plays on a child named star; the root holds no components.
			B.Go("star", star).Anim(Art.Clip("LevelUnlockStar", 1f));
			return gui;
		}

		// ------------------------------------------------------------------ photo
		static GameObject Photo(MenuCameraController cam, DeviceCamera device_camera)
		{
			GameObject gui = Canvas("GUI_Photo");
			// PhotoSave sits on the same object as the preview RawImage.
			B.Go("Photo_preview", gui).Add<RawImage>().gameObject.Add<PhotoSave>();
			B.Go<RawImage>("Photo_fake_preview", gui);
			B.Go<Image>("Photo_fake_cup_winner", gui);
			B.Go<Image>("Photo_fake_cup_loser", gui);
			PhotoFakeGui fake = gui.Add<PhotoFakeGui>();
			// Off returns the object, so the field holds the windshield already hidden.
			fake.windshield_img = B.Go<Image>("Windshield", gui).gameObject.Off();
			// On a shutter press the image is saved, then the fake photo runs, then the sound
			// plays, in listener order.
			B.Button("B_Shutter", gui, device_camera.SaveImage, fake.Photo,
				() => Object.FindObjectOfType<AudioController>().PlaySound(SoundsNames.PICTURE_TAKEN));
			// This goes back to the track map with panning on again, the reverse of
			// Button_back_st.
			B.Button("B_Photo_close", gui, () =>
			{
				cam.SetNextGui(cam.select_track_gui);
				cam.SetDestination(cam.select_track_destination);
				cam.SetPannableZone(true);
			});
			return gui;
		}

		// ------------------------------------------------------------------ idle animations
		static void MenuCharacters()
		{
			GameObject root = B.Go("MainMenuAnimations");
			MainMenuAnimations anims = root.Add<MainMenuAnimations>();
			// Sized to match the loop below, which makes two cars.
			anims.objs_to_anim = new GameObject[2];
			for (int i = 0; i < 2; i++)
			{
				// MainMenuPos plus (-2 + 4 * i, -2, 8) gives (-2, 1, -12) and (2, 1, -12), eight
				// units in front of the menu pose, which faces +z.
				GameObject who = B.Go("Menu_car_" + (i + 1), root, MainMenuPos + new Vector3(-2 + 4 * i, -2, 8));
				GameObject model = Model("model", who, "menu_car_" + (i + 1));
				// Animation events call methods on the animated object's components, so
				// CallSfxFromAnim must sit on model, which holds the Animation.
				model.Add<CallSfxFromAnim>();
				// The parameter is the enum value SoundsNames.CLACSON_1, which Art.Event sends as
				// its int; the event fires at 0.5 seconds.
				model.Anim(Art.Clip("MainMenuSurprise1", 2f, Art.Event("PlaySfx", 0.5f, SoundsNames.CLACSON_1)),
					Art.Clip("MainMenuSurprise2", 2f), Art.Clip("MainMenuSurprise3", 2f), Art.Clip("MainMenuSurprise4", 2f));
				anims.objs_to_anim[i] = who;
			}
		}
	}
}

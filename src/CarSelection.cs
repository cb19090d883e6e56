/*
 * Runs the garage car picker: the cars are laid in a row along z, the player drags the menu camera
 * along that row, the camera snaps to the nearest slot, and an unlocked car under the camera plays
 * in, idle and out animations. Awake gathers scene objects, Start lays out the row and applies
 * locks, and Update handles dragging, taps, snapping and animation while the select-car canvas is
 * enabled. Tapping the car already shown calls GoToTrackSelection, which stores the car's name in
 * the save through TakeCurrentCar. In multiplayer, a turn popup blocks input, and the first
 * player's pick leads to a second turn before the track screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarSelection : MonoBehaviour {

    [HideInInspector]
    public PlayerData player;
    [HideInInspector]
    public Save save;
    [HideInInspector]
    public MenuCameraController cam;
    [HideInInspector]
    public Canvas gui;
    AudioController audio_controller;
    TrackSelection track_selection;

    public GameObject[] cars;

    public int selected_car;
    public Vector2 camera_bounds;

    public float drag_speed;
    public float snap_speed;

    public Material locked_car_material;

    Vector3 old_mouse_pos;
    bool valid_click;

    float cell_size;

    Image lock_img;

    int going_to_slot_num;

    bool selected_car_is_out;
    float car_selection_timer;
    

	void Awake ()
    {
        audio_controller = FindObjectOfType<AudioController>();
        track_selection = FindObjectOfType<TrackSelection>();

        player = GameObject.FindObjectOfType<PlayerData>();
        save = player.save;

        cam = GameObject.FindObjectOfType<MenuCameraController>();

        gui = GameObject.Find("GUI_SelectCar").GetComponent<Canvas>();
        foreach (Image im in gui.GetComponentsInChildren<Image>())
        {
            if (im.name == "Lock")
            {
                lock_img = im;
                // Only the first child Image named "Lock" is used as the lock icon.
                break;
            }
        }

        but_select_car2 = GameObject.Find("Button_select_car_multiplayer");
        but_select_car = GameObject.Find("Button_select_car");

        turn_announcement_popup = GameObject.Find("UserTurn");

        // MAX_CARS follows the length of the cars array set in the inspector.
        PlayerData.MAX_CARS = cars.Length;
        
	}


	void Start () 
    {
		turn_announcement_is_out = false;
        // PlaceCarInRow must run before the first Update, because it sets cell_size (the divisor
        // in GetSelectedSlot) and camera_bounds.
        PlaceCarInRow();
        UnlockCars();

        // The icon stays hidden until Update sets it from the slot under the camera.
        lock_img.enabled = false;
	}

    public void PlaceCarInRow()
    {
        GameObject cs_obj = GameObject.Find("Select_car_text");
        if (cs_obj != null)
        {
            Text cs_text = cs_obj.GetComponent<Text>();
            cs_text.text = Localization.getText("MKRace.player_select_car");
            cs_text.font = player.GetFont();
        }


        // Cars start at z = -65 and are spaced 2 units apart; the bounds reach half a cell past
        // each end. With 5 cars, slots cover z from -66 to -56, and slot i is centred at -65 + 2i.
        // pos ends one step past the last car.
        cell_size = 2;
        Vector3 pos = new Vector3(-320, 0.39f, -65);
        Vector3 step = new Vector3(0, 0, cell_size);

        for (int i = 0; i < cars.Length; i++)
        {
            // Stopping the clip and resetting the inner container returns a car left mid-animation
            // to its resting pose, facing 270 degrees around y.
            cars[i].GetComponentInChildren<Animation>().Stop();
            cars[i].transform.position = pos;
            cars[i].GetComponentInChildren<CarSelectionContainer>().gameObject.transform.rotation = Quaternion.Euler(0, 270, 0);
            cars[i].GetComponentInChildren<CarSelectionContainer>().gameObject.transform.localPosition = Vector3.zero;
            pos += step;
        }
        camera_bounds.x = -65 - cell_size * 0.5f;
        camera_bounds.y = pos.z - cell_size * 0.5f;

        // With -1, the next Update takes the slot under the camera and waits car_selection_timer
        // (0.3 s) before bringing that car out.
        selected_car = -1;
        going_to_slot_num = -1;

        car_selection_timer = 0.3f;
        selected_car_is_out = false;

        // In multiplayer, the first Update with the canvas enabled shows the turn popup before any
        // car input is read.
        turn_announcement_required = player.playing_multiplayer;

    }

	void Update () 
    {
        // MenuCameraController enables this canvas only when the camera reaches its destination,
        // so nothing here runs during the flight.
        if (!gui.enabled) return;

        // A normalizedTime of 1 or less means turn_anim's current layer-0 state has not finished a
        // full pass, so input waits for the enter or exit clip to end.
        bool t_anim_playing = turn_anim.GetCurrentAnimatorStateInfo(0).normalizedTime<=1;
        // The branches exclude each other: a pending announcement shows the popup, a visible popup
        // only waits for a release to dismiss it, and selection runs only when no popup is
        // involved.
        if (turn_announcement_required && player.playing_multiplayer)
            AnnounceTurn();
        else if (!t_anim_playing && turn_announcement_is_out && Input.GetMouseButtonUp(0))
        {
            AcknowledgeTurn();
        }
        else if (!t_anim_playing && !turn_announcement_is_out)
        {

            int new_selected = GetSelectedSlot();
            if (Input.GetMouseButton(0))
            {
                // On the press frame the reference point resets, so this frame's diff is zero, and
                // going_to_slot_num = -1 cancels any glide started by a tap.
                if (Input.GetMouseButtonDown(0))
                {
                    old_mouse_pos = Input.mousePosition;
                    valid_click = true;
                    going_to_slot_num = -1;
                }


                Vector3 actual_mouse_pos;
                if (Input.mousePresent)
                    actual_mouse_pos = Input.mousePosition;
                else
                {
                    Vector2 touch_pos = Input.GetTouch(0).position;
                    actual_mouse_pos = new Vector3(touch_pos.x, touch_pos.y, 0);
                }

                
                // Any movement, even one pixel, turns the press into a drag, so the release is not
                // treated as a tap.
                if ((actual_mouse_pos - old_mouse_pos).magnitude > 0f)
                    valid_click = false;


                Vector3 diff = (actual_mouse_pos - old_mouse_pos);
                Vector3 new_position = cam.transform.position;


                // Horizontal screen motion maps to negative z. For example, a 10-pixel drag to the
                // right with drag_speed 0.05 moves the camera 0.5 units toward lower z, clamped to
                // camera_bounds.
                Vector3 final_speed = new Vector3(0, 0, -diff.x);

                new_position.z = Mathf.Clamp(new_position.z + final_speed.z * drag_speed, camera_bounds.x, camera_bounds.y);
                cam.transform.position = new_position;
                
                old_mouse_pos = actual_mouse_pos;
            }
            else
            {
                // tap
                if (Input.GetMouseButtonUp(0) && valid_click)
                {
                    RaycastHit hit;
                    // The ray reaches only 10 units, so only objects close to the camera can be
                    // tapped.
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    if (Physics.Raycast(ray, out hit, 10))
                    {
                        TapOnCar(hit.transform.gameObject);
                    }
                }



                // Without a tapped target, the camera settles on the centre of the slot it is
                // over. With bounds.x = -66 and slot 2, that centre is -66 + 2.5 × 2 = -61.
                float desired_pos = GetCurrentDesiredPos(going_to_slot_num==-1 ? new_selected : going_to_slot_num);
                Vector3 current_pos = cam.transform.position;
                if (current_pos.z != desired_pos)
                {
                    float actual_snap_speed = snap_speed;
                    if (going_to_slot_num != -1)
                        actual_snap_speed *= 4; //@warning or snapping stucks
                    
                    // MoveTowards never overshoots, so the camera lands exactly on desired_pos and
                    // the inequality test stops further moves.
                    current_pos.z = Mathf.MoveTowards(current_pos.z, desired_pos, actual_snap_speed * Time.deltaTime);
                    cam.transform.position = current_pos;
                }

            }

            // The lock icon shows for any slot at or past save.cars_unlocked, so cars unlock in
            // index order.
            lock_img.enabled = selected_car >= save.cars_unlocked;
            // When the slot changes, the shown car goes back with "car_selection_out" and the 0.3
            // s delay restarts, so cars passed during a drag don't come out.
            if (selected_car!=new_selected)
            {
                if (selected_car != -1 && selected_car_is_out)
                {
                    cars[selected_car].GetComponentInChildren<Animation>().Play("car_selection_out");
                    selected_car_is_out = false;
                }
                car_selection_timer = 0.3f;
                selected_car = new_selected;
            }

            if (selected_car < save.cars_unlocked)
            {

                if (!selected_car_is_out)
                {
                    // After the camera settles on an unlocked car, 0.3 s passes before
                    // "car_selection_in" plays together with two sounds.
                    car_selection_timer -= Time.deltaTime;
                    if (car_selection_timer < 0)
                    {
                        cars[selected_car].GetComponentInChildren<Animation>().Play("car_selection_in");
                        selected_car_is_out = true;

                        audio_controller.PlaySound(SoundsNames.CAR_SELECTION, 0);
                        audio_controller.PlaySound(SoundsNames.CLACSON_1, 3);
                    }
                }
                else
                {
                    // Once the car is out, an idle clip plays after each random 1–3 s pause,
                    // counted only while no clip is playing.
                    if (!cars[selected_car].GetComponentInChildren<Animation>().isPlaying)
                    {
                        car_selection_timer -= Time.deltaTime;
                        if (car_selection_timer < 0)
                        {
                            // The integer Random.Range excludes its upper bound, so the clips are
                            // car_selection_idle1 through car_selection_idle5.
                            cars[selected_car].GetComponentInChildren<Animation>().Play("car_selection_idle" + Random.Range(1, 6).ToString());
                            car_selection_timer = Random.Range(1f, 3f);
                        }
                    }
                }

            }

        }

    }
	
	/// <summary>
	/// After "TurnExit" starts, Update waits for it to finish (normalizedTime check) before taking
	/// input again.
	/// </summary>
	public void AcknowledgeTurn ()
	{
			turn_announcement_is_out = false;
			turn_anim.Play ("TurnExit");
	}

    /// <summary>
    /// For example, camera z -60.5 with bounds.x -66 and cell 2 gives 5.5 / 2 = 2.75, which is slot
    /// 2. At the top bound, z -56 gives 5, which is clamped to 4 when there are 5 cars.
    /// </summary>
    int GetSelectedSlot()
    {
        float actual_pos = (cam.transform.position.z - camera_bounds.x);
        int actual_slot = Mathf.FloorToInt(actual_pos / cell_size);
        
        if (actual_slot >= cars.Length)
            actual_slot = cars.Length - 1;

        return actual_slot;
    }

    float GetCurrentDesiredPos(int selected_slot)
    {
        // This is the inverse of GetSelectedSlot: it returns the z centre of the slot.
        float pos = camera_bounds.x + (selected_slot + 0.5f) * cell_size;

        return pos;
    }

    /// <summary>
    /// Cars with an index below save.cars_unlocked get their own material and the rest get the
    /// locked one. It can be called again after cars_unlocked changes.
    /// </summary>
    public void UnlockCars()
    {
        
        for (int i=0; i<cars.Length; ++i)
        {
            GameObject car = cars[i];
            car.GetComponentInChildren<CarSelectionContainer>().SetLock(i>=save.cars_unlocked);
        }
    }

    /// <summary>
    /// Reads selected_car, which must be a valid index. In multiplayer, first_selection decides
    /// whether the first or the second player's field is written.
    /// </summary>
    public void TakeCurrentCar(bool first_selection = true)
    {
        if (player.playing_multiplayer)
        {
            if (first_selection)
            {
                save.car_selected = cars[selected_car].GetComponentInChildren<CarSelectionContainer>().this_car_name;
                
                // After the first pick, the buttons swap, the turn passes to the second player,
                // and Update will announce that turn.
                but_select_car.SetActive(true);
                but_select_car2.SetActive(false);

                player.multiplayer_first_player_turn = false;

                turn_announcement_required = true;
            }
            else
            {
                save.car_selected_player2 = cars[selected_car].GetComponentInChildren<CarSelectionContainer>().this_car_name;
                player.multiplayer_first_player_turn = true;
            }
        }
        else
        {
            save.car_selected = cars[selected_car].GetComponentInChildren<CarSelectionContainer>().this_car_name;
        }
        string carPrefabName = player.GetCarPrefabName (cars [selected_car].GetComponentInChildren<CarSelectionContainer> ().this_car_name);
        GoogleAnalytics.Client.SendEventHit("service", "select car", carPrefabName);

		// MenuCameraController.Start sets from_end_race when returning from a race. The stored
		// camera pose is then kept and only the flag is cleared.
		if (from_end_race) {
			from_end_race = false;
			
		} else {
			// The current camera pose is stored on the POS_SelectCar marker and in PlayerData, so
			// MenuCameraController.Awake can restore the marker when the menu loads again.
			Transform destination = GameObject.Find("POS_SelectCar").transform;
			destination.position = cam.transform.position;
			destination.rotation = cam.transform.rotation;

			player.lastCarSelectedPos = destination.position;
			player.lastCarSelectedRot = destination.rotation;
		}
    }

    /// <summary>
    /// An unknown name leaves all state unchanged.
    /// </summary>
    public void SelectCar(CarsNames car)
    {
        for (int i = 0; i < cars.Length; i++)
        {
            if (cars[i].GetComponentInChildren<CarSelectionContainer>().this_car_name == car)
            {
                // The car shown so far goes back into the row first.
                if (selected_car != -1 && selected_car_is_out)
                {
                    cars[selected_car].GetComponentInChildren<Animation>().Play("car_selection_out");
                    selected_car_is_out = false;
                }
                // TakeCurrentCar, called right after this by MenuCameraController.Start, reads
                // this index before any Update replaces it with the slot under the camera.
                // going_to_slot_num makes the camera glide to that slot.
                selected_car = i;
                going_to_slot_num = i;
                return;
            }
        }
    }

    /// <summary>
    /// Tapping the shown car once it is fully out goes to track selection, tapping another car
    /// glides to its slot, and objects not in cars are ignored.
    /// </summary>
    public void TapOnCar(GameObject car)
    {
        for (int i = 0; i < cars.Length; i++)
        {
            if (cars[i] == car)
            {
                if (i == selected_car)
                {
                    if (selected_car_is_out)
                        GoToTrackSelection();
                }
                else
                {
                    going_to_slot_num = i;
                }
                return;
            }
        }
    }


    GameObject but_select_car;
    GameObject but_select_car2;
    public RawImage user_avatar_img;
    public Text user_name;
    public Animator turn_anim;
    
    [HideInInspector]
    public bool turn_announcement_required;
    [HideInInspector]
    public bool turn_announcement_is_out;

    GameObject turn_announcement_popup;

    
    public void SetupGuiButtons()
    {
		if (player.playing_multiplayer) {
			but_select_car.SetActive(false);
			but_select_car2.SetActive(true);
		} else {
            but_select_car.SetActive(true);
            but_select_car2.SetActive(false);
		}


    }

    public void AnnounceTurn()
    {
        // Index 0 is the first player and 1 the second, so multiplayer needs at least two active
        // users.
        int turn = player.multiplayer_first_player_turn ? 0 : 1;
        MKUser user = player.active_users[turn];
        user_avatar_img.texture = user.avatar;
        user_name.text = user.name;

       

        turn_announcement_popup.SetActive(true);
        turn_anim.Play("TurnEnter");
        turn_announcement_required = false;
        turn_announcement_is_out = true;
        
    }
	
    [HideInInspector]
	public bool from_end_race;

    public void GoToTrackSelection()
    {

        // During the first player's turn this only records the pick and stays on this screen.
        // Otherwise it records the pick and flies the camera to the track map with panning on.
        // SetNextGui disables this canvas, so Update stops.
        if (player.playing_multiplayer && player.multiplayer_first_player_turn)
        {
            TakeCurrentCar(true);
        }
        else
        {
            TakeCurrentCar(false);

            
            cam.SetNextGui(GameObject.Find("GUI_SelectTrack"));
			cam.SetDestination(GameObject.Find("POS_SelectTrack").transform);
			cam.SetPannableZone(true);

            audio_controller.PlaySound(SoundsNames.CAMERA_SWOOSH, 0);
        }
    }

    public void BackButton()
    {
        // During the second player's turn, Back returns to the first player's turn with a new
        // announcement. Otherwise it goes to the main menu and hides the popup. Both paths store
        // the camera pose.
        if (player.playing_multiplayer && !player.multiplayer_first_player_turn)
        {
			but_select_car.SetActive(false);
			but_select_car2.SetActive(true);


            player.multiplayer_first_player_turn = true;
            turn_announcement_required = true;
        }
        else
        {
            cam.SetDestination(cam.main_menu_destination);
            cam.SetPannableZone(false);
            cam.SetNextGui(cam.main_menu_gui);

            audio_controller.PlaySound(SoundsNames.CAMERA_SWOOSH, 0);

            turn_announcement_is_out = false;
            turn_announcement_popup.SetActive(false);
        }
        Transform destination = GameObject.Find("POS_SelectCar").transform;
        destination.position = cam.transform.position;
        destination.rotation = cam.transform.rotation;

        player.lastCarSelectedPos = destination.position;
        player.lastCarSelectedRot = destination.rotation;
    }
}

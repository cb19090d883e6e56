/*
 * Flies the menu camera between screen anchors and runs the track map's pan and tap selection.
 * SetNextGui hides the old canvas, SetDestination starts the flight, and on arrival
 * MoveToDestination snaps to the anchor and shows the new canvas. While panning is active and the
 * camera is not flying, dragging moves it in x and z with inertia, and a tap on an unlocked track
 * cube selects it and flies there. Once the cube's animation ends and no controls popup is open,
 * StartSelectedLevel loads the track. Start picks the first screen based on whether the menu is
 * reached from the main flow or after a race.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCameraController : MonoBehaviour
{

    AudioController audio_controller;

    public float speed_factor = 0.2f;
    public float snap_threshold = 1f;
    
    Transform current_destination;
    GameObject current_gui;


    PlayerData player_data;
    Save save;
    CarSelection car_selection;
    bool valid_click;

    Vector3 old_mouse_pos;
    Vector3 pan_inertia;

    
    bool pan_active;
    public Vector2 min_coords_pan_bound;
    public Vector2 max_coords_pan_bound;

        
    public GameObject main_menu_gui;
    public Transform main_menu_destination;

   
    public GameObject select_car_gui;
    public Transform select_car_destination;

    
    public GameObject select_track_gui;
    public Transform select_track_destination;
    
   
    public GameObject photo_gui;
    public Transform photo_destination;

    public ParticleSystem selection_pfx;

    [HideInInspector]
    public GameObject selected_track;

    
    public float map_drag_speed = 0.01f;

    
    public float pan_inertia_friction = 1f;
   

    GameObject controls_popup;
    

   
    DeviceCamera _device_camera;

    void Awake()
    {
        audio_controller = GameObject.FindObjectOfType<AudioController>();
        player_data = GameObject.FindObjectOfType<PlayerData>();

        save = player_data.save;

        car_selection = GameObject.FindObjectOfType<CarSelection>();

        controls_popup = GameObject.Find("Controls_popup");
        // The popup is found before it is deactivated, because GameObject.Find skips inactive
        // objects. Later code uses the stored reference.
        controls_popup.SetActive(false);

        Time.timeScale = 1;
        _device_camera = GameObject.FindObjectOfType<DeviceCamera> ();
        // A zero position means no pose was stored, so the POS_SelectCar marker keeps its scene
        // placement.
        if (player_data.lastCarSelectedPos != Vector3.zero) {
			Transform destination = GameObject.Find("POS_SelectCar").transform;
			destination.position = player_data.lastCarSelectedPos;
			destination.rotation = player_data.lastCarSelectedRot;
		}
    }

	void Start ()
	{

        Screen.sleepTimeout = SleepTimeout.SystemSetting;

		if(!_device_camera.no_camera_available) {
			_device_camera.OpenCloseCamera();
		}


        if (player_data.going_to_main_menu)
        {
			if (_device_camera.hasPhoto) {
				_device_camera.hasPhoto = false;

				SetNextGui (photo_gui);
				SetDestination (photo_destination);
				PhotoSave actual_gui = photo_gui.GetComponentInChildren<PhotoSave> ();
				actual_gui.SetPhoto ();
			}
			else {
	            SetNextGui(main_menu_gui);
	            SetDestination(main_menu_destination);
			}
        }
        else
        {
			// After a race, the photo screen opens if a photo is available, the webcam is
			// authorized and a camera exists. Otherwise the camera goes straight to the track map.
			bool hasCameraEnabled = (Application.HasUserAuthorization(UserAuthorization.WebCam));
			if (player_data.photo_available && hasCameraEnabled && !_device_camera.no_camera_available)
			{
				SetNextGui (photo_gui);
				SetDestination (photo_destination);

				PhotoSave actual_gui = photo_gui.GetComponentInChildren<PhotoSave> ();
                actual_gui.OpenCamera();
			}
			else {
				SetNextGui (select_track_gui);
				SetDestination (select_track_destination);
				SetPannableZone (true);
			}
			player_data.save.races_until_mkapp_advertisement--;
			// The race's car is selected again so TakeCurrentCar reads its index. from_end_race
			// keeps the stored POS_SelectCar pose.
			car_selection.SelectCar (save.car_selected);
			car_selection.from_end_race = true;
			car_selection.TakeCurrentCar ();
            
        }

        audio_controller.PlayMusic(MusicsNames.MAIN_MENU);
    }
	
	void Update ()
	{
		if(current_destination!=null) {
			MoveToDestination();
		}

		// Panning and the level start wait while a flight is in progress.
		if (pan_active && current_destination == null) {
			UpdatePanControl();
		}

        if (selected_track != null && !selected_track.GetComponent<Animation>().isPlaying && current_destination == null && !controls_popup.activeInHierarchy)
        {
            StartSelectedLevel();
        }
	}
		
	void MoveToDestination() {
		
		// Each frame covers Time.deltaTime × speed_factor of the remaining distance, about 0.33%
		// at 60 fps with 0.2, so the approach never ends by itself and snap_threshold finishes it.
		transform.position = Vector3.Lerp(transform.position, current_destination.position, Time.deltaTime * speed_factor);
		
		transform.rotation = Quaternion.Slerp(transform.rotation, current_destination.rotation, Time.deltaTime * speed_factor);
		
		
		float distance = (transform.position - current_destination.position).magnitude;
		if(distance<=snap_threshold) {
			transform.position = current_destination.position;
			transform.rotation = current_destination.rotation;
			current_destination = null;
			
			// current_gui must have been set through SetNextGui before the camera arrives.
			current_gui.GetComponentInChildren<Canvas>().enabled = true;
		}
	}
    

	Vector3 startClickPosition = new Vector3 (0, 0, 0);

    void UpdatePanControl()
    {
		if (Input.GetMouseButton(0)) {
			
			if (Input.GetMouseButtonDown(0)) {
				old_mouse_pos = Input.mousePosition;
				valid_click = true;
				pan_inertia = Vector3.zero;
			}
			
			Vector3 actual_mouse_pos;
			if (Input.mousePresent) {
				actual_mouse_pos = Input.mousePosition;
			} else {
				Vector2 touch_pos = Input.GetTouch (0).position;
				actual_mouse_pos = new Vector3 (touch_pos.x, touch_pos.y, 0);
			}
			if ((actual_mouse_pos - old_mouse_pos).magnitude > 0f)
				valid_click = false;

			if (Input.GetMouseButtonDown(0))
				startClickPosition = actual_mouse_pos; //Record the initial position		
			
			
			Vector3 diff = (actual_mouse_pos - old_mouse_pos);
			Vector3 new_position = transform.position;
			
			
			Vector3 final_speed = new Vector3 (-diff.x, 0, -diff.y);
			// Dividing the per-frame move by deltaTime stores the drag as units per second, which
			// carries the camera after release.
			pan_inertia.x = final_speed.x * map_drag_speed / Time.deltaTime;
			pan_inertia.z = final_speed.z * map_drag_speed / Time.deltaTime;
			
			new_position.x = Mathf.Clamp (new_position.x + final_speed.x * map_drag_speed, min_coords_pan_bound.x, max_coords_pan_bound.x);
			new_position.z = Mathf.Clamp (new_position.z + final_speed.z * map_drag_speed, min_coords_pan_bound.y, max_coords_pan_bound.y);
			transform.position = new_position;
			
			old_mouse_pos = actual_mouse_pos;
		} else if (Input.GetMouseButtonUp(0)) {
			// A release still counts as a tap if the last drag position is within 100 pixels of
			// the press.
			if (valid_click || ((old_mouse_pos - startClickPosition).magnitude < 100)) {
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				if (Physics.Raycast (ray, out hit, 100)) {
					TrackSelectionContainer track = hit.transform.gameObject.GetComponent<TrackSelectionContainer> ();
					if (track != null) {
						if (track.IsLocked()) {
							hit.transform.gameObject.GetComponent<Animation> ().Play ("Cube_Locked");
							audio_controller.PlaySound(SoundsNames.BOING_1);
						} else {
							track.DisableBackButton();
							selected_track = hit.transform.gameObject;
							hit.transform.gameObject.GetComponent<Animation> ().Play ("Cube_Selected");
							audio_controller.PlaySound(SoundsNames.BOING_3);

							GameObject destination = GameObject.Find ("POS_SelectTrack");
							// Setting a destination stops panning, and Update starts the level
							// only after the camera arrives.
							destination.transform.position = selected_track.transform.position + FindObjectOfType<TrackSelection> ().camera_offset;
							SetDestination (destination.transform);
						}
					}
				}
			}
		} else {
			
			Vector3 new_position = transform.position;
			new_position.x = Mathf.Clamp (new_position.x + pan_inertia.x * Time.deltaTime, min_coords_pan_bound.x, max_coords_pan_bound.x);
			new_position.z = Mathf.Clamp (new_position.z + pan_inertia.z * Time.deltaTime, min_coords_pan_bound.y, max_coords_pan_bound.y);
			transform.position = new_position;
			
			// Friction slows the camera linearly: 5 units/s with friction 1 stops after 5 s.
			pan_inertia = Vector3.MoveTowards (pan_inertia, Vector3.zero, pan_inertia_friction * Time.deltaTime);
		}

		if (selected_track == null) {
			
			selection_pfx.enableEmission = false;
		} else {
			
			// The effect sits 9.75 units above the cube, turned 270 degrees about x and following
			// the cube's yaw.
			selection_pfx.transform.position = selected_track.transform.position + Vector3.up*9.75f;
			float car_rot_y = selected_track.transform.rotation.eulerAngles.y;
			selection_pfx.transform.rotation = Quaternion.Euler(90+180, car_rot_y, 0);
			selection_pfx.enableEmission = true;
		}
    }


    public void StartSelectedLevel()
    {
        if (selected_track != null)
        {
            // ask driving mode
            if (save.need_to_ask_controls)
            {
                // The first call only opens the controls popup. Update makes no further call while
                // it is open, and a later call loads the level.
                save.need_to_ask_controls = false;

                Text tx_driving_pop = controls_popup.transform.Find("txt_driving_mode").GetComponent<Text>();
                tx_driving_pop.text = Localization.getText("MKRace.controls_select_title");
                tx_driving_pop.font = player_data.GetFont();

                controls_popup.SetActive(true);
                controls_popup.GetComponent<Animation>().Play("AssistedDrivePopupEnter");

                FindObjectOfType<TrackSelection>().back_button.SetActive(false);
            }
            else
            {
                player_data.multiplayer_first_player_turn = true;
                player_data.going_to_main_menu = false;


                TrackSelectionContainer con = selected_track.GetComponent<TrackSelectionContainer>();

                player_data.bonus_rewards_for_race = con.bonus_rewards;
                player_data.current_difficulty_modifier = con.difficulty_multiplier;
                player_data.current_track_idx = con.track_idx;

                player_data.LoadScene(con.track_name);

            }
        }
    }

    public void SetDestination(Transform new_gui)
    {
        current_destination = new_gui;
    }

    public void SetNextGui(GameObject new_gui)
    {
		// The new canvas stays hidden until MoveToDestination reaches a destination, so this needs
		// a matching SetDestination.
		if (current_gui != null) {
			current_gui.GetComponentInChildren<Canvas>().enabled = false;
		}
        current_gui = new_gui;

    }

    public void SetPannableZone(bool active)
    {
        pan_active = active;
        // Clearing inertia stops leftover drift from moving the camera when panning resumes.
        pan_inertia = Vector3.zero;
    }
}

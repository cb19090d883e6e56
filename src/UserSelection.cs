/*
 * Drives the main menu's user picker: a horizontally scrolling panel of buttons, one per user
 * reported by mk_services plus two guest entries. The panel is used either to choose the logged-in
 * avatar or to choose two racers for a multiplayer race. CreateUserList fills
 * player_data.user_list, SetupUserSelectionList turns it into buttons, and SetupDragLimits sizes
 * the scroll range for the current mode. Update polls the service status each frame to lock or
 * unlock multiplayer and to rebuild the list when a request finishes, and it drags the panel while
 * the panel is open. selecting_logged_user, set by StartAvatarSelection or
 * StartMultiplayerSelection, decides what SelectUser does with a tap.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

// Questa classe gestisce la selezione utenti nei menu laterali.
// Ci sondo alcune configurazioni:
// 1) Prima di selezionare la gara multiplayer, seleziona 2 utenti da lista con il nuovo menu
// 2) Fa il login, cliccando sul pulsante in alto a sinistra, seleziona 1 avatar dalla nuova lista.
public class UserSelection : MonoBehaviour {

	// pers.
	PlayerData player_data;
	Save save;
	MenuCameraController menu_camera_controller;
	AudioController audio_controller;
	CarSelection car_selection;

	// common.
	bool selecting_logged_user;
	Text[] names;
	RawImage[] avatars;
	GameObject[] checks;
	public GameObject user_button_prefab;
	Vector3 user_button_position_start;
	float distance_between_users;
	Vector2 drag_limits;
	bool user_selection_panel_is_open;
	GameObject user_panel;
	public GameObject confirm_but;
	public GameObject user_selection_popup;

	// multiplayer.
	int selected_users_num;
	bool[] selected_slots;
	GameObject multiplayer_lock;

	// login.
	MKServices2015 mk_services;
	Canvas main_menu_canvas;
	public Text text_Title;

	// drag.
	Vector3 old_mouse_pos;
	bool valid_click;
	float drag_inertia;
	float drag_inertia_friction = 1f;


	void Awake ()
	{
		// refs.
		player_data = FindObjectOfType<PlayerData>();
		save = player_data.save;
		menu_camera_controller = FindObjectOfType<MenuCameraController>();
		audio_controller = FindObjectOfType<AudioController>();
		car_selection = FindObjectOfType<CarSelection>();
		mk_services = FindObjectOfType<MKServices2015>();

		// deactivate panels.
		user_selection_popup.SetActive(true);

		// The popup is switched on before these lookups because GameObject.Find only returns
		// active objects. The two template buttons give the start position and the spacing, and
		// then they are hidden along with the popup.
		GameObject user_button_1 = GameObject.Find("UserButton1");
		GameObject user_button_2 = GameObject.Find("UserButton2");
		user_panel = GameObject.Find("UsersPanel");
		multiplayer_lock = GameObject.Find("Multiplayer_lock");
		user_button_position_start = user_button_1.transform.position;
		// Example: template buttons at x = 100 and x = 300 give a spacing of 200, which places
		// every button and sets the scroll limits.
		distance_between_users = user_button_2.transform.position.x - user_button_position_start.x;

		user_button_1.SetActive(false);
		user_button_2.SetActive(false);
		user_selection_popup.SetActive(false);

		main_menu_canvas = GameObject.Find("GUI_MainMenu").GetComponent<Canvas>();
	}

	/// <summary>
	/// When the service is already active at start, the login button shows the current avatar and
	/// the list is built at once. Otherwise multiplayer stays locked until UpdateUserLoginStatus
	/// sees the status change.
	/// </summary>
	void Start () 
	{
		// avatar and name.
		if (mk_services.SERVICE_STATUS == MKStatus.COMMUNICATION_ACTIVE)
		{
		    // login.
		    GameObject.Find("B_Login").transform.Find("image").gameObject.GetComponent<RawImage>().texture = player_data.current_selected_avatar;
		    GameObject.Find("B_Login").transform.Find("banner").gameObject.SetActive(false);
			
		    CreateUserList();
			multiplayer_lock.SetActive(false);
		}
		else
		{
			multiplayer_lock.SetActive(true);
		}

		user_selection_panel_is_open = false;
	}


	void Update ()
	{		
		// login or communication.
		if (main_menu_canvas.enabled)
		{
			UpdateUserLoginStatus();
		}

		// user drag.
		if (user_selection_panel_is_open)
		{
			UpdatePanelDrag();
		}
		
		// Pressing U fills the list with test users through player_data and rebuilds the buttons.
		if (Input.GetKeyUp(KeyCode.U))
		{
			player_data.CreateTestUsers();
			SetupUserSelectionList();
		}
	}
	
	//------------------------------------------------------------
	//--  LOGIN BEGIN                                           --
	//------------------------------------------------------------
	public void Login ()
	{
		// An active service opens the avatar picker, while an invalid token starts the
		// parental-control gesture with the LOGIN action instead.
		if (mk_services.SERVICE_STATUS == MKStatus.COMMUNICATION_ACTIVE)
		{
			StartAvatarSelection();
			GoogleAnalytics.Client.SendEventHit("mk_api", "connected", "Avatar Selection", -1);
		}
		else if (mk_services.SERVICE_STATUS == MKStatus.TOKEN_INVALID)
		{
			FindObjectOfType<ParentalControlCheck>().StartGesture(PARENTAL_CONTROL_ACTION.LOGIN);
			GoogleAnalytics.Client.SendEventHit("mk_api", "token invalid", "open peldanor app", -1);
		}
		else
			return; // nothing opens that would enable the options button again

	    // Disabled when the picker or the gate opens. CloseUserSelection, CloseMultiPlayerLockPopup
	    // or a failed gate enables it again.
	    GameObject.Find("B_Options").GetComponent<Button>().enabled = false;
	}
	
	//------------------------------------------------------------
	//--  LOGIN BEGIN                                           --
	//------------------------------------------------------------
	public void UpdateUserLoginStatus ()
	{	
		// Runs every frame while the main menu canvas is enabled, so each branch reacts to the
		// status the service currently reports. Only COMMUNICATION_ACTIVE unlocks multiplayer,
		// while COMMUNICATION_FAILED or TOKEN_INVALID locks it.
		if (mk_services.SERVICE_STATUS == MKStatus.COMMUNICATION_ACTIVE)
		{	
			multiplayer_lock.SetActive(false);
		}

		if (mk_services.SERVICE_STATUS == MKStatus.SERVICE_REQUEST_FINISH)
		{
		    CreateUserList();

		    // A name returned by the app replaces the saved one and is saved at once. When it is
		    // null, the previously saved name is kept.
		    string user_name = mk_services.getNameFromPeldaNorApp();
		    if (user_name != null)
		    {
		        save.last_user_name = user_name;
		        player_data.Save();
		    }
		    player_data.current_selected_name = save.last_user_name;
			
		    // The saved name is kept only if the service returns an avatar for it; otherwise it is
		    // cleared. An empty name then opens the avatar picker so the player chooses again.
		    if (save.last_user_name != string.Empty)
		    {
		        Texture avatar = mk_services.AvatarImage(save.last_user_name);
		        if (avatar != null)
		        {
		            player_data.current_selected_avatar = avatar;
		            GameObject.Find("B_Login").transform.Find("image").gameObject.GetComponent<RawImage>().texture = avatar;
		            GameObject.Find("B_Login").transform.Find("banner").gameObject.SetActive(false);
		        }
		        else
		            save.last_user_name = string.Empty;
		    }
			
		    if (save.last_user_name == string.Empty)
		        StartAvatarSelection();

			GoogleAnalytics.Client.SendEventHit("mk_api", "connection", "start", -1);
		    mk_services.RefreshDone();
		}

		else if (mk_services.SERVICE_STATUS == MKStatus.COMMUNICATION_ACTIVE_REQUEST_IN_PROGRESS)
		{
		    mk_services.RefreshDone();
		}

		else if (mk_services.SERVICE_STATUS == MKStatus.COMMUNICATION_FAILED)
		{
		    multiplayer_lock.SetActive(true);
		}

		else if (mk_services.SERVICE_STATUS == MKStatus.TOKEN_INVALID)
		    multiplayer_lock.SetActive(true);
	}

	public void CreateUserList()
	{
		// Service users fill the array first and the two localized guests take the last two slots;
		// SetupDragLimits and StartAvatarSelection rely on the guests being last. The code assumes
		// num_users equals the number of entries in users.
		int num_users = mk_services.num_users;
		player_data.user_list = new MKUser[num_users + 2];
		int count = 0;
	    foreach(KeyValuePair<string, UserInfo> entry in mk_services.users)
		{
			MKUser user = new MKUser();
			user.name = entry.Key;
			user.avatar = entry.Value._texture;
		    player_data.user_list[count] = user;
			count++;
		}
		
		// add 2 static users.
		MKUser guest_one = new MKUser();
		guest_one.name = Localization.getText("MkRace.ospite_1");
		guest_one.avatar = player_data.default_avatar_img;
		player_data.user_list[count] = guest_one;
		count++;

		MKUser guest_two = new MKUser();
		guest_two.name = Localization.getText("MkRace.ospite_2");
		guest_two.avatar = player_data.default_avatar_img;
		player_data.user_list[count] = guest_two;

		SetupUserSelectionList();
	}
	
	//------------------------------------------------------------
	//--  LOGIN END                                             --
	//------------------------------------------------------------
	

	//------------------------------------------------------------
	//--  Selection Panel BEGIN                                 --
	//------------------------------------------------------------
	public void SetupUserSelectionList()
	{
		// GetComponentInChildren skips inactive objects, so the popup stays active while buttons
		// are built under it and is hidden again at the end.
		user_selection_popup.SetActive(true);
		text_Title.text = Localization.getText("MKRace.player_select_title");
		text_Title.font = player_data.GetFont();
		
		// One button is instantiated per entry, starting at user_button_position_start and
		// stepping right by distance_between_users. names, avatars and checks share their indices
		// with user_list. The buttons of a previous list go first.
		if (avatars != null)
			foreach (RawImage old_button in avatars)
				Destroy(old_button.gameObject);
		int users_num = player_data.user_list.Length;
		names = new Text[users_num];
		avatars = new RawImage[users_num];
		checks = new GameObject[users_num];

		// panel.
		Vector3 user_button_position = user_button_position_start;
		for (int i = 0; i < users_num; ++i)
		{
			// button.
			GameObject loc_button = Instantiate(user_button_prefab, user_button_position, Quaternion.identity);
			MKUser loc_user_ref = player_data.user_list[i];
			
			// parent.
			loc_button.transform.parent = user_panel.transform;
			
			// populate.
			names[i] = loc_button.GetComponentInChildren<Text>();
			avatars[i] = loc_button.GetComponent<RawImage>();
			// The first child Image found on the button serves as its check mark; it starts hidden
			// and shows a multiplayer pick.
			checks[i] = loc_button.GetComponentInChildren<Image>().gameObject;
			
			// Add listener.
			names[i].text = loc_user_ref.name;
			names[i].font = player_data.GetFont();
			avatars[i].texture = loc_user_ref.avatar;
			checks[i].SetActive(false);
			
			// temp_i copies the loop index so each listener passes its own slot. A lambda
			// capturing i directly would see the value i has after the loop ends.
			int temp_i = i;
			loc_button.GetComponent<Button>().onClick.AddListener(() => SelectUser(temp_i));

			// next.
			user_button_position.x += distance_between_users;
		}
		
		// set limits.
		SetupDragLimits(users_num);
		
		user_selection_popup.SetActive(false);
	}
	
	public void UpdatePanelDrag()
	{
		// While the button is held, the panel follows the pointer's x movement. After release it
		// keeps sliding at the last measured speed, which drops by drag_inertia_friction per
		// second. Both paths clamp x between drag_limits.y and drag_limits.x.
		if (Input.GetMouseButton(0))
		{
			// first touch.
			if (Input.GetMouseButtonDown(0))
			{
				old_mouse_pos = Input.mousePosition;
				// valid_click is true on press and turns false as soon as the pointer moves, so
				// SelectUser ignores the click that ends a drag.
				valid_click = true;
				drag_inertia = 0f;
			}
			
			// delta mouse movement.
			Vector3 cur_mouse_pos;
			if (Input.mousePresent)
				cur_mouse_pos = Input.mousePosition;
			else
			{
				Vector2 touch_pos = Input.GetTouch(0).position;
				cur_mouse_pos = new Vector3(touch_pos.x, touch_pos.y, 0);
			}

			Vector3 delta_mouse = cur_mouse_pos - old_mouse_pos;
			if (delta_mouse.magnitude > 0)
				valid_click = false;
			
			// The last frame's speed in units per second: a 10 unit move in a 0.02 second frame
			// gives 500.
			drag_inertia = delta_mouse.x / Time.deltaTime;

			Vector2 anchored_position = user_panel.GetComponent<RectTransform>().anchoredPosition;
			anchored_position.x = Mathf.Clamp(anchored_position.x + delta_mouse.x, drag_limits.y, drag_limits.x);
			user_panel.GetComponent<RectTransform>().anchoredPosition = anchored_position;
			old_mouse_pos = cur_mouse_pos;
		}
		else // inertia.
		{
			Vector2 anchored_position = user_panel.GetComponent<RectTransform>().anchoredPosition;
			anchored_position.x = Mathf.Clamp(anchored_position.x + (drag_inertia * Time.deltaTime), drag_limits.y, drag_limits.x);
			user_panel.GetComponent<RectTransform>().anchoredPosition = anchored_position;
			
			drag_inertia = Mathf.MoveTowards(drag_inertia, 0, drag_inertia_friction * Time.deltaTime);
		}
	}
	
	void SetupDragLimits(int users_num)
	{
		// avatars if login.
		for (int i = users_num - 2; i < users_num; ++i)
			avatars[i].gameObject.SetActive(!selecting_logged_user);

		// remove two if login.
		if (selecting_logged_user)
			users_num -= 2;

		drag_limits.x = 0;
		// The scroll range runs from 0 down to -(users_num - 3) * spacing, so three buttons or
		// fewer need no scrolling. Example: 6 users with spacing 200 give 0 to -600. With 2 users
		// the formula is positive, and Mathf.Min keeps it at 0.
		drag_limits.y = Mathf.Min(0, -(users_num - 3) * distance_between_users);

		Vector2 anchored_position = user_panel.GetComponent<RectTransform>().anchoredPosition;
		anchored_position.x = 0;
		// With four or more buttons the panel starts half a spacing to the left (-100 for spacing
		// 200), which is inside the range of at least -200. Otherwise it starts at 0. Any leftover
		// inertia is cleared.
		if (users_num >= 4)
			anchored_position.x = -distance_between_users * 0.5f;
		user_panel.GetComponent<RectTransform>().anchoredPosition = anchored_position;
		
		drag_inertia = 0f;
	}
	//------------------------------------------------------------
	//--  Selection Panel END                                   --
	//------------------------------------------------------------


	//------------------------------------------------------------
	//--  MULTIPLAYER BEGIN                                     --
	//------------------------------------------------------------
	public void StartMultiplayer()
	{
		// start avatar selection.
		if (mk_services.SERVICE_STATUS != MKStatus.COMMUNICATION_ACTIVE)
		{
			OpenMultiPlayerLockPopup();
			return;
		}

		text_Title.text = Localization.getText("MKRace.player_select_title");
		text_Title.font = player_data.GetFont();

		// if not enough users, just start racing.
		if (player_data.user_list.Length < 3)
		{
			menu_camera_controller.SetNextGui(menu_camera_controller.select_car_gui);
			menu_camera_controller.SetDestination(menu_camera_controller.select_car_destination);
			audio_controller.PlaySound(SoundsNames.CAMERA_SWOOSH);
		}
		// select players.
		else
		{
			StartMultiplayerSelection();
		}

		// play turn sound after selector.
		car_selection.turn_announcement_required = true;
	}
		
	public void StartMultiplayerSelection()
	{
		selecting_logged_user = false;
		
		// init float point.
		selected_users_num = 0;
		confirm_but.SetActive(false);
		// Multiplayer uses every entry, guests included, and clears the check marks left from an
		// earlier round.
		selected_slots = new bool[player_data.user_list.Length];
		for (int i = 0; i < selected_slots.Length; ++i)
			selected_slots[i] = false;
		
		for (int i = 0; i < checks.Length; ++i)
			checks[i].SetActive(false);
		
		SetupDragLimits(player_data.user_list.Length);
		user_selection_panel_is_open = true;
		GetComponent<Animator>().Play("GoToUserSelect");
	}
	
	public void OpenMultiPlayerLockPopup()
	{
		Text multiplayer_lock_text = GameObject.Find("GUI_MainMenu/Multiplayer_Lock_popup/text").GetComponent<Text>();
		if (mk_services.SERVICE_STATUS == MKStatus.TOKEN_INVALID)
			multiplayer_lock_text.text = Localization.getText("MKRace.popUp_multiplayer_2");
		else
			multiplayer_lock_text.text = Localization.getText("MKRace.popUp_multiplayer_1");
		multiplayer_lock_text.font = player_data.GetFont();

		GetComponent<Animator>().Play("GoToMultiplayerLock");
	}
	
	public void CloseMultiPlayerLockPopup()
	{
		GetComponent<Animator>().Play("ExitMultiplayerLock");
	    GameObject.Find("B_Options").GetComponent<Button>().enabled = true;
	}
	//------------------------------------------------------------
	//--  MULTIPLAYER END                                       --
	//------------------------------------------------------------
	

	//------------------------------------------------------------
	//--  AVATAR BEGIN                                          --
	//------------------------------------------------------------
	public void StartAvatarSelection()
	{
		// The slots leave out the two guests, but SetupDragLimits gets the full length because it
		// removes the guests itself when selecting_logged_user is set. Check marks are not shown
		// in this mode.
		int users_num = player_data.user_list.Length - 2;
		selecting_logged_user = true;

		// init float point.
		selected_users_num = 0;
		confirm_but.SetActive(false);
		selected_slots = new bool[users_num];
		for (int i = 0; i < selected_slots.Length; ++i)
			selected_slots[i] = false;

		SetupDragLimits(player_data.user_list.Length);
		user_selection_panel_is_open = true;
		GetComponent<Animator>().Play("GoToUserSelect");
		
		text_Title.text = Localization.getText("MKRace.player_select_title");
		text_Title.font = player_data.GetFont();
	}
	
	public void SelectUser(int slot_num)
	{		
		// not a drag.
		if (!valid_click)
			return;

		audio_controller.PlayRandomClickSfx();

		Text title = GameObject.Find("UserSelection/Title").GetComponent<Text>();
		title.text = Localization.getText("MKRace.player_select_title");
		title.font = player_data.GetFont();
		
		// select as login user.
		if (selecting_logged_user)
			SelectUserAvatar(slot_num);
		// select for multiplayer race.
		else
			SelectUserMultiplayer(slot_num);
	}

	void SelectUserMultiplayer(int slot_num)
	{
		// deselect user.
		if (selected_slots[slot_num])
		{
			selected_slots[slot_num] = false;
			checks[slot_num].SetActive(false);
			selected_users_num--;
			confirm_but.SetActive(false);
			if (player_data.active_users[0] == player_data.user_list[slot_num])
				player_data.active_users[0] = player_data.active_users[1];
			player_data.active_users[selected_users_num] = null;
		}
		// select user.
		else
		{
			// limit selections.
			if (selected_users_num == 2)
			{
				audio_controller.PlaySound(SoundsNames.BOING_1);
				return;
			}
		
			selected_slots[slot_num] = true;
			checks[slot_num].SetActive(true);
			player_data.active_users[selected_users_num] = player_data.user_list[slot_num];
			selected_users_num++;
			
			if (selected_users_num == 2)
			{
				audio_controller.PlaySound(SoundsNames.BOING_3);
				confirm_but.SetActive(true);
			}
		}
	}

	void SelectUserAvatar(int slot_num)
	{
		// The tapped user becomes the current name and avatar, and its name is kept in
		// save.last_user_name. The panel closes before player_data.Save writes it.
		player_data.current_selected_avatar = player_data.user_list[slot_num].avatar;
		player_data.current_selected_name = player_data.user_list[slot_num].name;
		save.last_user_name = player_data.user_list[slot_num].name;

		// login button.
		GameObject.Find("B_Login").transform.Find("image").gameObject.GetComponent<RawImage>().texture = player_data.current_selected_avatar;
		GameObject.Find("B_Login").transform.Find("banner").gameObject.SetActive(false);
		
		CloseUserSelection();

		player_data.Save();
	}

	public void CloseUserSelection()
	{
		// Also re-enables the options button that Login disables.
		GetComponent<Animator>().Play("ExitUserSelect");
		user_selection_panel_is_open = false;
		GameObject.Find("B_Options").GetComponent<Button>().enabled = true;
	}
	//------------------------------------------------------------
	//--  AVATAR END                                            --
	//------------------------------------------------------------
}

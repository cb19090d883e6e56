using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// The race's GUI, on the race scene's "GUI" object: steering input, position, lap and star
// counter (single player) or player and running time (multiplayer), the turn popup, the pause
// through the in-race options panel (a child of GUI) and the end panel.
public class UIController : MonoBehaviour {

	// seconds between two stars of the bonus transfer.
	const float STAR_TRANSFER_STEP = 0.25f;

	[HideInInspector] public bool race_is_finished;

	PlayerData player_data;
	RaceLogic race_logic;
	AudioController audio_controller;
	CarRun player_script;
	OptionsController options;

	// steering.
	GameObject but_left;
	GameObject but_right;

	// single player HUD.
	GameObject hud_single;
	Text position_text;
	Text lap_text;
	Text stars_text;

	// multiplayer HUD.
	GameObject hud_multi;
	Text player_name_text;
	RawImage player_avatar;
	Text time_text;

	// turn popup.
	GameObject turn_popup;
	Animator turn_anim;
	Text turn_name_text;
	RawImage turn_avatar;
	bool turn_announcement_active;
	bool waiting_second_turn;

	// end panel.
	GameObject end_panel;
	Animation end_anim;
	GameObject end_single;
	Text end_stars_text;
	Text end_position_text;
	GameObject end_multi;
	Text[] end_names;
	Text[] end_times;
	GameObject[] end_winners;

	int position = 1;
	int stars_shown;
	int stars_won;
	bool paused;
	bool steering_press;	// the last press began while the steering buttons showed
	bool buttons_shown;		// they showed at the last update

	void Awake()
	{
		player_data = FindObjectOfType<PlayerData>();
		race_logic = FindObjectOfType<RaceLogic>();
		audio_controller = FindObjectOfType<AudioController>();
		player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();
		options = GetComponentInChildren<OptionsController>();

		but_left = transform.Find("B_Left").gameObject;
		but_right = transform.Find("B_Right").gameObject;

		hud_single = transform.Find("HUD_Single").gameObject;
		position_text = hud_single.transform.Find("Position").GetComponent<Text>();
		lap_text = hud_single.transform.Find("Lap").GetComponent<Text>();
		stars_text = hud_single.transform.Find("Stars").GetComponent<Text>();

		hud_multi = transform.Find("HUD_Multi").gameObject;
		player_name_text = hud_multi.transform.Find("Name").GetComponent<Text>();
		player_avatar = hud_multi.transform.Find("Avatar").GetComponent<RawImage>();
		time_text = hud_multi.transform.Find("Time").GetComponent<Text>();

		turn_popup = transform.Find("TurnPopup").gameObject;
		turn_anim = turn_popup.GetComponent<Animator>();
		turn_name_text = turn_popup.transform.Find("Name").GetComponent<Text>();
		turn_avatar = turn_popup.transform.Find("Avatar").GetComponent<RawImage>();

		end_panel = transform.Find("EndPanel").gameObject;
		end_anim = end_panel.GetComponent<Animation>();
		end_single = end_panel.transform.Find("Single").gameObject;
		end_stars_text = end_single.transform.Find("Stars").GetComponent<Text>();
		end_position_text = end_single.transform.Find("Position").GetComponent<Text>();
		end_multi = end_panel.transform.Find("Multi").gameObject;
		end_names = new Text[2];
		end_times = new Text[2];
		end_winners = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			end_names[i] = end_multi.transform.Find("Name_" + (i + 1)).GetComponent<Text>();
			end_times[i] = end_multi.transform.Find("Time_" + (i + 1)).GetComponent<Text>();
			end_winners[i] = end_multi.transform.Find("Winner_" + (i + 1)).gameObject;
		}

		turn_popup.SetActive(false);
		end_panel.SetActive(false);
		race_is_finished = false;
	}

	void Update()
	{
		UpdateSteering();

		// a tap after the popup's enter animation dismisses it.
		if (turn_announcement_active && turn_anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && Input.GetMouseButtonUp(0))
		{
			turn_announcement_active = false;
			turn_anim.Play("TurnExit");
		}

		// player two's turn starts once its announcement is dismissed.
		if (waiting_second_turn && !turn_announcement_active)
		{
			waiting_second_turn = false;
			race_logic.ResetStarsFromTrack();
			race_logic.ResetRaceMultiplayer();
		}

		if (hud_multi.activeSelf)
			time_text.text = FormatTime(race_logic.race_times[TurnPlayer()], false);
	}

	// the race is paused while the in-race options panel is open (after every Update, so that
	// nothing else, such as the tutorial's slow motion, changes the time scale meanwhile).
	void LateUpdate()
	{
		if (options.options_panel_open != paused)
			SetPaused(options.options_panel_open);
		if (paused)
			Time.timeScale = 0f;
	}

	// the only writer of the Player car's h_input.
	void UpdateSteering()
	{
		float h = 0f;
		// only a press that began while the steering buttons showed steers (not the tap that ends
		// the start mini-game and shows them)
		if (Input.GetMouseButtonDown(0))
			steering_press = buttons_shown;
		buttons_shown = but_left.activeSelf;
		if (!race_is_finished && !race_logic.start_minigame_active && !paused)
		{
			if (player_script.use_accelerometer)
			{
				h = Mathf.Clamp(Input.acceleration.x, -1f, 1f);
			}
			else if (but_left.activeSelf && steering_press && Input.GetMouseButton(0))
			{
				float x = Input.mousePresent ? Input.mousePosition.x : Input.GetTouch(0).position.x;
				h = x < Screen.width * 0.5f ? -1f : 1f;
			}
		}
		player_script.h_input = h;
	}

	public void SetInputButtonsActive(bool active)
	{
		but_left.SetActive(active);
		but_right.SetActive(active);
	}

	public bool IsLeftPressed()
	{
		return player_script.h_input < 0;
	}

	public bool IsRightPressed()
	{
		return player_script.h_input > 0;
	}

	//------------------------------------------------------------ HUD
	public void SetSingleplayerGui()
	{
		hud_multi.SetActive(false);
		hud_single.SetActive(true);
		stars_shown = 0;
		stars_text.text = stars_shown.ToString();
		position_text.text = position.ToString();
		DisplayCurrentLap();
	}

	public void SetMultiplayerGui()
	{
		hud_single.SetActive(false);
		hud_multi.SetActive(true);
		MKUser user = player_data.active_users[TurnPlayer()];
		player_name_text.text = user.name;
		player_name_text.font = player_data.GetFont();
		player_avatar.texture = user.avatar;
		time_text.text = FormatTime(race_logic.race_times[TurnPlayer()], false);
	}

	public void UpdatePlayerPosition(int new_position)
	{
		position = new_position;
		position_text.text = position.ToString();
	}

	public void DisplayCurrentLap()
	{
		lap_text.text = player_script.current_lap.ToString();
	}

	public void AddStar()
	{
		stars_shown++;
		stars_text.text = stars_shown.ToString();
		audio_controller.PlaySound(SoundsNames.STAR_PICKUP_1, 3);
	}

	//------------------------------------------------------------ TURNS
	public void AnnounceTurn(int player)
	{
		MKUser user = player_data.active_users[player];
		turn_name_text.text = user.name;
		turn_name_text.font = player_data.GetFont();
		turn_avatar.texture = user.avatar;

		turn_popup.SetActive(true);
		turn_anim.Play("TurnEnter");
		turn_announcement_active = true;
	}

	public bool IsTurnAnnouncementActive()
	{
		return turn_announcement_active;
	}

	// 0 on player one's turn (and in single player), 1 on player two's.
	int TurnPlayer()
	{
		return player_data.playing_multiplayer && !player_data.multiplayer_first_player_turn ? 1 : 0;
	}

	//------------------------------------------------------------ PAUSE
	public void PauseGame()
	{
		if (!options.options_panel_open)
			options.OpenOptions();
		SetPaused(true);
	}

	public bool IsGamePaused()
	{
		return paused;
	}

	void SetPaused(bool pause)
	{
		if (paused == pause)
			return;
		paused = pause;
		Time.timeScale = pause ? 0f : 1f;
		if (pause)
			AudioManager.GetInstance().PauseAllSounds();
		else
			AudioManager.GetInstance().ResumeAllSounds();
	}

	//------------------------------------------------------------ END OF RACE
	public void RaceEnd()
	{
		race_is_finished = true;
		SetInputButtonsActive(false);
		player_script.h_input = 0f;
		hud_single.SetActive(false);
		hud_multi.SetActive(false);

		if (!player_data.playing_multiplayer)
		{
			// stars of the race plus the bonus of the position reached.
			player_data.last_position_reach = position;
			stars_shown = player_script.stars_collected;
			stars_won = stars_shown;
			int[] bonus = player_data.bonus_rewards_for_race;
			if (bonus != null && position - 1 < bonus.Length)
				stars_won += bonus[position - 1];
			player_data.AddStarsToTotal(stars_won);
			player_data.Save();

			end_single.SetActive(true);
			end_multi.SetActive(false);
			end_position_text.text = position.ToString();
			end_stars_text.text = stars_shown.ToString();
			end_panel.SetActive(true);
			// its events call LinkEndRace.CallStarsCounterStart.
			end_anim.Play("EndRaceSingle");
		}
		else if (player_data.multiplayer_first_player_turn)
		{
			player_data.multiplayer_first_stars = player_script.stars_collected;
			AnnounceTurn(1);
			waiting_second_turn = true;
		}
		else
		{
			end_single.SetActive(false);
			end_multi.SetActive(true);
			for (int i = 0; i < 2; i++)
			{
				end_names[i].text = player_data.active_users[i].name;
				end_names[i].font = player_data.GetFont();
				end_winners[i].SetActive(false);
			}
			end_panel.SetActive(true);
			// its events call LinkEndRace.CallFinalTimer.
			end_anim.Play("EndRaceMulti");
		}
	}

	public void StartBonusStarsTransfer()
	{
		StartCoroutine(BonusStarsTransfer());
	}

	IEnumerator BonusStarsTransfer()
	{
		while (stars_shown < stars_won)
		{
			yield return new WaitForSeconds(STAR_TRANSFER_STEP);
			stars_shown++;
			end_stars_text.text = stars_shown.ToString();
			audio_controller.PlaySound(SoundsNames.END_GAME_BONUS);
		}
	}

	// both times, the shorter one marked as the winner (both on a tie).
	public void setFinalTimerMultiplayer()
	{
		float[] times = race_logic.race_times;
		for (int i = 0; i < 2; i++)
		{
			end_times[i].text = FormatTime(times[i], true);
			end_winners[i].SetActive(times[i] <= times[1 - i]);
		}
	}

	// minutes:seconds, with hundredths when precise.
	static string FormatTime(float time, bool precise)
	{
		int hundredths = Mathf.FloorToInt(time * 100f);
		int minutes = hundredths / 6000;
		int seconds = hundredths / 100 % 60;
		if (!precise)
			return minutes + ":" + seconds.ToString("00");
		return minutes + ":" + seconds.ToString("00") + "." + (hundredths % 100).ToString("00");
	}

	// player two's turn: the race HUD again, for the new Player car.
	public void Reset()
	{
		race_is_finished = false;
		player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();
		SetMultiplayerGui();
	}
}

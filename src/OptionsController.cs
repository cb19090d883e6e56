/*
 * Drives the options panel, both in the main menu and during a race, and uses the is_in_game flag
 * to choose which scene objects it wires up. Button handlers flip the multi-image buttons, write
 * the choice into the Save held by PlayerData, and apply it at once: audio volume, language texts
 * and fonts, or accelerometer versus on-screen buttons. In a race, most handlers also play a click
 * sound through AudioController. In the menu, opening the panel disables the login and play-mode
 * buttons until it closes, and closing writes the save to disk.
 */
using UnityEngine;
using UnityEngine.UI;


public class OptionsController : MonoBehaviour {

    Animator anim;
    MultiImageButton but_audio;
    MultiImageButton but_language;
    MultiImageButton but_controls;
    PlayerData player_data;
    Save save;
    CarRun player_script;
    AudioController audio_controller;
    CarSelection car_selection;

    /// <summary>
    /// Awake reads this flag to choose between menu and in-game wiring, so it must already hold its
    /// value when Awake runs. In menu mode the audio controller and player car stay null; in game
    /// mode the language button and car selection stay null.
    /// </summary>
    [HideInInspector] public bool is_in_game;
    [HideInInspector] public bool options_panel_open;

	GameObject selectCarText;

	void Awake() 
    {
        anim = GetComponent<Animator>();
        player_data = FindObjectOfType<PlayerData>();
        save = player_data.save;
        but_audio = GameObject.Find("B_Sound").GetComponent<MultiImageButton>();
        but_controls = GameObject.Find("B_Controls").GetComponent<MultiImageButton>();

        if (!is_in_game)
        {
            but_language = GameObject.Find("B_Language").GetComponent<MultiImageButton>();
            car_selection = FindObjectOfType<CarSelection>();
        }
        else
        {
            audio_controller = FindObjectOfType<AudioController>();
            player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();
        }

		selectCarText = GameObject.Find("Select_car_text");
    }
 
	void Start() 
    {
        SetInitialButtonImages();
        options_panel_open = false;
        // This schedules the local notifications each time an options controller starts. Running
        // it also clears PlayerData's first_time flag, which lets later focus events schedule them
        // again.
        PlayerData.SetLocalNotifications();

        if (!is_in_game)
        {
            Text text = GameObject.Find("GUI_MainMenu/B_Login/banner/text").GetComponent<Text>();
            text.text = Localization.getText("EvviTra.login_text");
            text.font = player_data.GetFont();
        }
	}
	
	void Update() 
    {
	}
	
    public void OpenOptions()
    {
        // In a race the options button works as a toggle: a second press closes the panel instead
        // of replaying the enter animation.
        if (is_in_game && options_panel_open)
        {
            CloseOptions();
            return;
        }

        anim.Play("GoToOptions");

        options_panel_open = true;

        if(is_in_game)
            audio_controller.PlayRandomClickSfx();

        if (!is_in_game)
        {
            // These three menu buttons stay disabled while the panel is open, and CloseOptions
            // re-enables the same three.
            GameObject.Find("B_Login").GetComponent<Button>().enabled = false;
            GameObject.Find("SinglePlayer").GetComponent<Button>().enabled = false;
            GameObject.Find("MultiPlayer").GetComponent<Button>().enabled = false;
        }
    }

    public void CloseOptions()
    {
        anim.Play("ExitOptions");

        if (is_in_game)
            audio_controller.PlayRandomClickSfx();

        options_panel_open = false;
        // Closing is where audio and control changes reach the disk, because ToggleAudio and
        // ToggleControls only change the in-memory save.
        player_data.Save();

        if (!is_in_game)
        {
            GameObject.Find("B_Login").GetComponent<Button>().enabled = true;
            GameObject.Find("SinglePlayer").GetComponent<Button>().enabled = true;
            GameObject.Find("MultiPlayer").GetComponent<Button>().enabled = true;
        }
    }

    public void ToggleAudio()
    {
        but_audio.SetNextImage();
        // Index 0 of the audio button means sound on, so a flip to index 1 mutes. SetAudioActive
        // also sets the global listener volume to 1 or 0.
        player_data.SetAudioActive(but_audio.GetCurrentImageIdx() == 0);

        if (is_in_game)
            audio_controller.PlayRandomClickSfx();
    }

    public void ChangeLanguage()
    {
        // SetNextImage returns the language identifier now shown. It is stored, applied, then used
        // to relocalize the default player names and the three visible menu texts. The font is
        // fetched again each time because Polish and Russian use a different one.
        string next_lang = but_language.SetNextImage();
        save.selected_language = next_lang;
        Localization.setLanguage(next_lang);

        player_data.SetNameDefaultUser();
        player_data.Save();

        Text text = null;
        text = GameObject.Find("GUI_MainMenu/B_TermsConditions/Text").GetComponent<Text>();
        text.text = Localization.getText("MKChallenge.Terms");
        text.font = player_data.GetFont();

        text = GameObject.Find("GUI_MainMenu/B_Login").transform.Find("banner/text").GetComponent<Text>();
        text.text = Localization.getText("EvviTra.login_text");
        text.font = player_data.GetFont();

		text = selectCarText.GetComponent<Text>();
		text.text = Localization.getText("EvviTra.player_select_car");
		text.font = player_data.GetFont();
    }

    public void ToggleControls()
    {
        but_controls.SetNextImage();
        // Index 1 of the controls button means accelerometer, which matches the mapping in
        // SetInitialButtonImages.
        SetControls(but_controls.GetCurrentImageIdx() == 1);

        if (is_in_game)
            audio_controller.PlayRandomClickSfx();
    }

    public void SetControls(bool use_accelerometer)
    {
        save.use_accelerometer = use_accelerometer;
        if (is_in_game)
            player_script.use_accelerometer = use_accelerometer;

        // On-screen steering buttons are hidden when the accelerometer is chosen. This happens
        // only when the panel's parent has a UIController, a RaceLogic exists and its start
        // minigame is not running. The flag is read from player_script, which the line above has
        // just updated in a race.
        if (transform.parent != null)
        {
            UIController uic = transform.parent.gameObject.GetComponent<UIController>();
            RaceLogic race_logic = FindObjectOfType<RaceLogic>();
            
            if (uic != null && race_logic != null && 
                !race_logic.start_minigame_active)
            {
                uic.SetInputButtonsActive(!player_script.use_accelerometer);
            }
        }
    }

    public void GoToHome()
    {
        if (is_in_game)
            audio_controller.PlayRandomClickSfx();

        player_data.photo_available = false;
        // Time scale persists across scene loads, so it is set back to normal speed in case the
        // game was paused on leaving.
        Time.timeScale = 1.0f;
        player_data.LoadScene("MainMenu");
    }

    /// <summary>
    /// Syncs the buttons with the loaded save: audio off selects image 1, and the accelerometer
    /// selects image 1. In the menu it also fills the language button's options and applies the
    /// saved language before localizing the terms text. In a race, but_language was never looked
    /// up, so the language block is skipped.
    /// </summary>
    public void SetInitialButtonImages()
    {
        // Audio img
        int new_idx = 0;
        if (!save.audio_is_active)
        {
            new_idx = 1;
        }        
        but_audio.SetNextImage(new_idx);

        // Controls img
        if (save.use_accelerometer) new_idx = 1;
        else new_idx = 0;
        but_controls.SetNextImage(new_idx);

        // Language img
        string lang = save.selected_language;
        if (but_language)
        {
            Localization.initLanguages(but_language);
            Localization.setLanguage(lang);
            but_language.SetImage(lang);

            Text text = GameObject.Find("GUI_MainMenu/B_TermsConditions/Text").GetComponent<Text>();
            text.text = Localization.getText("MKChallenge.Terms");
            text.font = player_data.GetFont();
        }
    }

    public void SetSinglePlayer()
    {
        player_data.playing_multiplayer = false;
        car_selection.SetupGuiButtons();
        car_selection.turn_announcement_required = false;

        GoogleAnalytics.Client.SendEventHit("singleplayer", "start", string.Empty); 
    }

    public void SetMultiPlayer()
    {
        player_data.playing_multiplayer = true;
        car_selection.SetupGuiButtons();
        player_data.multiplayer_first_player_turn = true;

        GoogleAnalytics.Client.SendEventHit("multiplayer", "start", string.Empty); 
    }

	public void Reset()
	{
		// Looks up the player car again by the Player tag; SetControls uses this reference in a
		// race.
		player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();
	}

    public void OpenTermsAndConditions()
    {
        // The terms link opens only after the parental swipe check succeeds, and
        // ParentalControlCheck opens the link itself.
        FindObjectOfType<ParentalControlCheck>().StartGesture(PARENTAL_CONTROL_ACTION.TERMS_CONDITIONS);
    }

    public void AnalyticsControlsChoice(bool use_accelerometer)
    {
        // Only reports the control choice to analytics; it does not change the setting.
        if (use_accelerometer)
            GoogleAnalytics.Client.SendEventHit("service", "selection controls", "accelerometer");
        else
            GoogleAnalytics.Client.SendEventHit("service", "selection controls", "buttons");
    }
}

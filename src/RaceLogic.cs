using UnityEngine;

/// <summary>
/// Central race controller: picks the start mini-game from the chosen car, starts the cars, keeps
/// race times and player position, adapts opponent speed and swaps cars between multiplayer turns.
/// </summary>
public class RaceLogic : MonoBehaviour {

	//riferimento agli scipt delle macchine
	private CarRun[] cars;
	private CarRun player_script;

	//altri script scene
	private UIController ui_controller;
	private PlayerData player_data;
	private Save save;
	private AudioController audio_controller;
	private CameraFollow game_camera_controller;
	private CameraEndRace end_race_camera_controller;
	private XUP_ShadowMapper shadows;
	private SplineTrack track;

	//valori di gioco
	private int laps_num;

	//valori per la gestione multiplayer
	[HideInInspector] public bool start_minigame_active;
	[HideInInspector] public bool waiting_turn_announcement;
	private StartMinigames selected_start_minigame;
	public Material ghost_material;			//lo usa il multiplayer
	private GameObject other_player_car;

	//valori per calcolare la distanza tra gli avversari
	public float[] race_times;
	public float AI_max_speed = 14.0f;					//la velocità che hanno le AI (necessario per restore dalla velocità rallentata)
	public float AI_no_handicap_distance_in_front = 20.0f; 	//la distanza sotto la quale se il player è avanti rallentano le ai
	public float AI_no_handicap_distance_back = 20.0f; 		//la distanza sotto la quale se il player è indietro le ai accelerano
	public float handicap_malus_multiplier = 0.7f; 	//meno 30% alla velocità massima (per gli avversari)
	public float handicap_bonus_multiplier = 1.2f;	//più 20% alla velocità massima (ver gli avversari)

	//array per lo smonta stelle
	private PickUpAbleItem[] stars;

	//prefab delle ombre
	public GameObject shadow;

	/// <summary>
	/// Awake runs before Start, so car visuals, the ghost recorder and the start mini-game choice
	/// are all set before Start reads selected_start_minigame.
	/// </summary>
	private void Awake()
	{
		//ottengo i riferimenti agli scripts
		cars = Object.FindObjectsOfType<CarRun>();
		// Needs exactly one object tagged "Player" carrying a CarRun; it must also appear in cars,
		// since the loops below tell it apart by reference.
		player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();
		ui_controller = Object.FindObjectOfType<UIController>();
		game_camera_controller = Object.FindObjectOfType<CameraFollow>();
		end_race_camera_controller = Object.FindObjectOfType<CameraEndRace>();
		player_data = Object.FindObjectOfType<PlayerData>();
		save = player_data.save;
		audio_controller = Object.FindObjectOfType<AudioController>();
		shadows         = Object.FindObjectOfType<XUP_ShadowMapper>();
		track = Object.FindObjectOfType<SplineTrack>();

		//a seconda della modalità di gioco: singola o multiplayer svolgo compiti diversi
		if (player_data.playing_multiplayer)
		{
			//assegno le macchine prefab visuali alle macchine di gioco effettive
			AssignCarPrefabsMultiplayer();

			//scelgo il mini-gioco
			CarsNames selected_car;
			if (player_data.multiplayer_first_player_turn)
				selected_car = save.car_selected;
			else
				selected_car = save.car_selected_player2;

			// In multiplayer the mini-game follows the car of whichever player has the turn, not
			// always player one's car.
			SelectStartMinigame(selected_car);

			//attivo variabile che dice che devo aspettare che mostro la scritta alla fine dell'animazione
			waiting_turn_announcement = true;
		}
		else
		{
			AssignCarPrefabs(save.car_selected);
			SelectStartMinigame(save.car_selected);
		}

		//setto i valori di default
		race_times = new float[2];
		race_times[0] = 0;
		race_times[1] = 0;

		//ricavo gli array di stelle e ostacoli
		stars    = Object.FindObjectsOfType<PickUpAbleItem>();
		// The track's own mesh collider is switched off at runtime, so track physics must come
		// from other colliders, such as the wall colliders SplineTrack builds.
		track.GetComponent<MeshCollider>().enabled = false;

		Color color = Color.black;
		color.a = 0.4f;
		shadows.mappedColor = color;
		shadows.radius = 45;
		shadows.blur_level = 1;
		
	}

	/// <summary>
	/// Starts true so that the first loss of focus already counts as a change and pauses the game.
	/// </summary>
	bool _last_focus_status = true;
	void OnApplicationFocus(bool focusStatus)
	{
		// Pauses only on a true-to-false focus change and never after the race ends, so the end
		// screen is not covered by the pause menu.
		if (_last_focus_status && !focusStatus && !ui_controller.race_is_finished) {
			ui_controller.PauseGame();
		}
		_last_focus_status = focusStatus;
	}

    // Use this for initialization
    void Start ()
	{
		//imposto il numero di giri in base alla modalità di gioco
		if (player_data.playing_multiplayer)
		{
			// Multiplayer is a single-lap race per turn; single player runs three laps.
			// CarFinishedLap ends the race when current_lap reaches laps_num + 1.
			laps_num = 1;
			GoogleAnalytics.Client.SendEventHit("multiplayer", "race start", "track " + player_data.current_track_idx);
		}
		else
		{
			laps_num = 3;
			GoogleAnalytics.Client.SendEventHit("singleplayer", "race start", "track " + player_data.current_track_idx);
		}

		//imposto la velocità massima della AI in base al livello di difficoltà
		AI_max_speed = player_script.max_speed;

		//setto la variabile del minigame
		start_minigame_active = true;

		GameObject strip = GameObject.Find("Starter_pullback");
		GameObject pin = GameObject.Find("Starter_pin");
		GetComponent<StartMinigamePullback>().starter_strip = strip;
		GetComponent<StarterMinigameStartertap>().starter_item = pin;
		// Both starter props are looked up by name and hidden; the chosen mini-game shows its own
		// again. Renaming either object in the scene breaks this lookup.
		strip.SetActive(false);
		pin.SetActive(false);

		//inizializzo la GUI se gioco da multiplayer lo faccio diversamente
		if (player_data.playing_multiplayer)
		{
			ui_controller.SetMultiplayerGui();
			ui_controller.AnnounceTurn(0);
			// In multiplayer only the camera is placed here; the mini-game script is enabled later
			// in Update, once the turn announcement has finished.
			switch (selected_start_minigame)
			{
			case StartMinigames.PULLBACK:
				GetComponent<StartMinigamePullback>().SetInitialCameraPosition();
				break;
			case StartMinigames.PUSH:
				GetComponent<StartMinigamePush>().SetInitialCameraPosition();
				break;
			case StartMinigames.PLANE:
				GetComponent<StartMinigamePlane>().SetInitialCameraPosition();
				break;
			case StartMinigames.STARTERTAP:
				GetComponent<StarterMinigameStartertap>().SetInitialCameraPosition();
				break;
			}
		}
		else
		{
			ui_controller.SetSingleplayerGui();
			//attivo lo script del mini game corrispondente 
			StartMiniGames();
		}
		ui_controller.SetInputButtonsActive(false);
		
		//attivo musica di gara
		audio_controller.PlayMusic(MusicsNames.IN_GAME1,3);

		//abilito o disabilito il movimento con l'accelerometro
		player_script.use_accelerometer = save.use_accelerometer;

		//Muove la posizione dell'ombra rispetto alla macchina, verso la direzione del velocity
        Vector3 pos = player_script.transform.position;
        // Moves the shadow caster ahead of the car along its velocity, at 0.8 of the shadow radius
        // (45 * 0.8 = 36 units). A zero velocity normalizes to zero, so a car at rest leaves the
        // caster on the car.
        pos += player_script._rigid_body.velocity.normalized * shadows.radius * 0.8f;
        shadows.transform.position = pos;

    }

    #region MINIGIOCHI
    //
    //gestione chiamate pubbliche per attivare le spunta in base alla macchina scelta
    //
    private void StartMiniGames()
    {
        switch (selected_start_minigame)
        {
            case StartMinigames.PULLBACK: GetComponent<StartMinigamePullback>().enabled = true; break;
            case StartMinigames.PUSH: GetComponent<StartMinigamePush>().enabled = true; break;
            case StartMinigames.PLANE: GetComponent<StartMinigamePlane>().enabled = true; break;
            case StartMinigames.STARTERTAP: GetComponent<StarterMinigameStartertap>().enabled = true; break;
        }
    }
    #endregion

    // Update is called once per frame
    void Update ()
	{
		UpdateRaceTimers();
		if (start_minigame_active == false)
		{
			if (!player_data.playing_multiplayer)
			{
				//aggiorno la GUI in base alla posizione del player
				int race_position = UpdatePlayerPosition();
				ui_controller.UpdatePlayerPosition(race_position);
			}
			UpdateShadowCasterPosition();
		}
		else
		{
			// Only player one's first turn starts this way; player two's mini-game is enabled
			// directly in ResetRaceMultiplayer.
			if (waiting_turn_announcement && !ui_controller.IsTurnAnnouncementActive() && player_data.multiplayer_first_player_turn)
			{
				waiting_turn_announcement = false;
				StartMiniGames();
			}
		}
	}

	#region GESTIONE POSIZIONE PLAYER
	//gestione minigame chiama vari eventi specifici per i vari minigame
	public void StartMinigameDone()
	{
		// Order matters: cars are started and the player script enabled before
		// start_minigame_active is cleared, which lets timers and position updates begin.
		StartCars();
		player_script.enabled = true;
		ui_controller.SetInputButtonsActive(!player_script.use_accelerometer);
		start_minigame_active = false;
	}
	//
	//avvio le macchine a seguito del mini gioco corrispondente
	//
	public void StartCars()
	{
		//imposto il player come attivo per lo smonta stelle
		PickUpAbleItem.current_player = player_script.gameObject;

		if (player_data.playing_multiplayer)
		{
			player_script.enabled = true;
			//il primo player registra il ghost, il secondo lo riproduce
			if (player_data.multiplayer_first_player_turn)
			{
				player_script.GetComponent<GhostSystem>().StartStopRecord();
			}
			else
			{
				
				// On player two's turn the other car replays player one's recorded ghost, so it is
				// made kinematic and physics does not fight the playback.
				other_player_car.GetComponent<Rigidbody>().isKinematic = true;
				other_player_car.GetComponent<GhostSystem>().StartStopPlay();
				
			}
			// Every car gets the same 3-second launch boost, with the second argument true, unlike
			// the boost pads, which pass false.
			player_script.ActivateSpeedBoost(3.0f,true);
		}
		else
		{
			for (int i=0; i<cars.Length; i++)
			{
				cars[i].enabled = true;
				cars[i].ActivateSpeedBoost(3.0f,true);
			}
		}
	}
	//aggiorno i tempi
	public void UpdateRaceTimers()
	{
		if (start_minigame_active == false && ui_controller.race_is_finished == false)
		{
			// Time counts only between the end of the start mini-game and the end of the race, and
			// goes to the slot of whoever is driving.
			if (player_data.playing_multiplayer == false || player_data.multiplayer_first_player_turn == true)
				race_times[0] += Time.deltaTime;
			else
				race_times[1] += Time.deltaTime;
		}
	}
	//aggiorno la posizione del player e reimposto la difficoltà delle AI
	public int UpdatePlayerPosition()
	{
		//ciclo le macchine e tengo conto di quante ne sono avanti rispetto a quella del player
		//la posizione totale del player sarà 4 - quelle che ho davanti
		int race_position = 4;
		for (int i=0; i<cars.Length; i++)
		{
			CarRun ai_script = cars[i];
			if (ai_script == player_script)
				continue;

			//controllo se la macchina i è davanti al player
			bool in_front_of_player = player_script.IsRacerInFrontOf(ai_script);

			//se l'AI è davanti allora il player resta indietro e la posizione del player nella gara aumenta
			if (in_front_of_player)
				race_position--;

			//diminuisco la velocità delle vetture se sono davanti, la aumento se sono indietro
			if(in_front_of_player)
				ai_script.max_speed = AI_max_speed * handicap_bonus_multiplier * player_data.current_difficulty_modifier;
			else
				ai_script.max_speed = AI_max_speed * handicap_malus_multiplier * player_data.current_difficulty_modifier;

			//evito l'handicap se sono abbastanza vicini al player
			float handicap_distance = AI_no_handicap_distance_in_front;
			// The tolerance distance depends on the opponent's side of the player. Within it the
			// opponent keeps its plain top speed, with no difficulty modifier applied.
			if(in_front_of_player)
				handicap_distance = AI_no_handicap_distance_back;

			if ((player_script.transform.position - ai_script.transform.position).magnitude < handicap_distance)
				ai_script.max_speed = AI_max_speed;
		}

		return race_position;
	}
	//gestione durante la gara se l'auto attuale ha concluso il giro
	public void CarFinishedLap(CarRun car)
	{
		// Once the race is over, later lap crossings are ignored, so EndRace runs only once.
		if (ui_controller.race_is_finished)
			return;

		//verifico se la macchina che ha terminato il giro è il player
		if (car == player_script)
		{
			// current_lap is expected to reach laps_num + 1 when the last lap is completed, e.g. 4
			// after 3 laps.
			if (car.current_lap >= laps_num+1)
			{
				EndRace();
			}
			else
			{
				ui_controller.DisplayCurrentLap();
			}
		}
	}
	//
	//fine delle gare
	//
	public void EndRace()
	{
		if (player_data.playing_multiplayer && player_data.multiplayer_first_player_turn) player_script.GetComponent<GhostSystem>().StartStopRecord();
		ui_controller.RaceEnd();
		
		game_camera_controller.enabled = false;
		//effetto cazzuto di finale di gara
		end_race_camera_controller.enabled = true;

		//se non sto giocando in multiplayer, abilito la possibilità di scattare la foto
		if(!player_data.playing_multiplayer)
		{
			// The photo option is offered only after single-player races.
			player_data.photo_available = true;
		}
	}
	#endregion

	#region GESTIONE PREFAB
	//assegno i prefab alle macchine sia in single che in multiplayer
	private void AssignCarPrefabs(CarsNames car_selected)
	{
		GameObject car_visual;

		//macchina dell'AI, 1 posto avanti
		int other_car_prefab_idx = (int)car_selected;

		Quaternion rotation;
		Quaternion rotate180 = Quaternion.Euler(0,180,0); 

		for (int i=0; i<cars.Length; i++)
		{
			//imposto la rotazione
			GameObject car = cars[i].gameObject;
			rotation = car.transform.rotation;
			// The visual prefabs face the opposite way to the car bodies, so each is turned 180
			// degrees around Y.
			rotation *= rotate180;

			if (cars[i] == player_script)
			{
				car_visual = Object.Instantiate(player_data.car_prefabs[(int)car_selected], player_script.transform.position,rotation);
				car_visual.transform.parent = car.transform;
			}
			else
			{
				// The single subtraction wraps correctly only while car_prefabs has at least 3
				// entries, since a step can be as large as 3.
				other_car_prefab_idx += Random.Range(1,4);
				if (other_car_prefab_idx >= player_data.car_prefabs.Length)
					other_car_prefab_idx -= player_data.car_prefabs.Length;
				
				car_visual = Object.Instantiate(player_data.car_prefabs[other_car_prefab_idx], car.transform.position,rotation);
				car_visual.transform.parent = car.transform;
			}
			car.GetComponent<ShadowUnderCar>().SetShadow(Object.Instantiate(shadow));
		}
	}
	//alternative semplificate del multiplayer
	private void AssignCarPrefabsMultiplayer()
	{
		GameObject car_visual;
		bool only_first_time = true;
		
		Quaternion rotation;
		Quaternion rotate180 = Quaternion.Euler(0,180,0); 

		for (int i=0; i<cars.Length; i++)
		{
			GameObject car = cars[i].gameObject;
			
			rotation = car.transform.rotation;
			rotation *= rotate180;
			
			//la prima volta si assegnano ai player
			if (cars[i] == player_script)
			{
				car_visual = Object.Instantiate(player_data.car_prefabs[(int)save.car_selected], player_script.transform.position,rotation);
				car_visual.transform.parent = car.transform;
				car.GetComponent<ShadowUnderCar>().SetShadow(Object.Instantiate(shadow));

				// The player's car records the ghost on turn one and becomes the replayed ghost on
				// turn two.
				GhostSystem gs = car.AddComponent<GhostSystem>();
				gs.Initialize();
			}
			else if (only_first_time)
			{
				car_visual = Object.Instantiate(player_data.car_prefabs[(int)save.car_selected_player2], car.transform.position,rotation);
				car_visual.transform.parent = car.transform;
				car.GetComponent<ShadowUnderCar>().SetShadow(Object.Instantiate(shadow));

				//faccio partire la macchina nella posizione del player
				car.transform.position = player_script.transform.position;
				car.transform.rotation = player_script.transform.rotation;

				//imposto il ghost della di player 2
				only_first_time = false;
				other_player_car = car;
				car.SetActive(false);
			}
			else
			{
				cars[i].gameObject.SetActive(false);
			}
		}
	}
	//setta il minigioco giusto in base all'auto selezionata
	void SelectStartMinigame(CarsNames car_selected)
	{
		// Any car not listed here leaves selected_start_minigame unchanged, which is its default
		// value on the first call or the previous turn's choice afterwards.
		switch (car_selected)
		{
		case CarsNames.GOGANS_CROC:
		case CarsNames.GOGANS_WOLF:
		case CarsNames.GOGANS_RHINO:
		case CarsNames.GOGANS_TIGER:
			selected_start_minigame = StartMinigames.PUSH;
			break;
		case CarsNames.PINCAR_RED:
		case CarsNames.PINCAR_ORANGE:
		case CarsNames.PINCAR_YELLOW:
		case CarsNames.PINCAR_ZEBRA:
			selected_start_minigame = StartMinigames.STARTERTAP;
			break;
		case CarsNames.MONSTER_RED:
		case CarsNames.MONSTER_BLUE:
		case CarsNames.MONSTER_GREEN:
			selected_start_minigame = StartMinigames.PULLBACK;
			break;
		case CarsNames.HIDING_GREEN:
		case CarsNames.HIDING_YELLOW:
			selected_start_minigame = StartMinigames.PLANE;
			break;
		}
	}
	#endregion

	#region GESTIONE STELLE COME OSTACOLI
	public void RemoveStarsFromTrack()
	{
		for (int i=0; i<stars.Length; i++)
			stars[i].gameObject.SetActive(false);
	}
	public void ResetStarsFromTrack()
	{
		for (int i=0; i<stars.Length; i++)
			stars[i].Reset();
	}
	#endregion


	void UpdateShadowCasterPosition()
    {
        //Muove la posizione dell'ombra rispetto alla macchina, verso la direzione del velocity
        Vector3 pos = player_script.transform.position;
        pos += player_script._rigid_body.velocity.normalized * shadows.radius * 0.8f;
        shadows.transform.position = pos;
    }

    #region MULTIPLAYER
    /// <summary>
    /// Switches to player two's turn: player one's car becomes the ghost and player two's car
    /// becomes the player. The tag, camera and GUI resets must all happen before the mini-game
    /// starts again.
    /// </summary>
    public void ResetRaceMultiplayer()
	{
		player_data.multiplayer_first_player_turn = false;

		//imposto la nuova macchina come giocante
		GameObject old_player_car = player_script.gameObject;
		// Retagged as "Opponent" so boost pads still affect the ghost, and its collider is turned
		// off so it cannot hit player two.
		old_player_car.tag = "Opponent";
		old_player_car.GetComponent<BoxCollider>().enabled = false;
		player_script.enabled = false;
		MeshRenderer[] mr = old_player_car.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < mr.Length; i++)
			mr[i].material = ghost_material;
		other_player_car.SetActive(true);
		other_player_car.tag = "Player";
		player_script = other_player_car.GetComponent<CarRun>();
		// Player two's car gets a direction tolerance of 75, set in code rather than taken from
		// the prefab.
		player_script.max_dir_tolerance_angle = 75;
		// The references are swapped, so other_player_car now points at player one's car, which
		// StartCars replays as the ghost.
		other_player_car = old_player_car;

		//camera
		end_race_camera_controller.Reset();
		end_race_camera_controller.enabled = false;
		game_camera_controller.Reset();
		game_camera_controller.enabled = true;

		//riinizio le ostruzioni
		Object.FindObjectOfType<OptionsController>().Reset();

		//reinizializzo la GUI
		ui_controller.Reset();

		//setto la variabile del minigame
		start_minigame_active = true;

		//scelgo il mini gioco
		SelectStartMinigame(save.car_selected_player2);

		switch (selected_start_minigame)
		{
		case StartMinigames.PULLBACK:
			GetComponent<StartMinigamePullback>().enabled = true;
			GetComponent<StartMinigamePullback>().Reset();
			break;
		case StartMinigames.PUSH:
			GetComponent<StartMinigamePush>().enabled = true;
			GetComponent<StartMinigamePush>().Reset();
			break;
		case StartMinigames.PLANE:
			GetComponent<StartMinigamePlane>().enabled = true;
			GetComponent<StartMinigamePlane>().Reset();
			break;
		case StartMinigames.STARTERTAP:
			GetComponent<StarterMinigameStartertap>().enabled = true;
			GetComponent<StarterMinigameStartertap>().Reset();
			break;
		}

		ui_controller.SetInputButtonsActive(false);
		
		//abilito o disabilito il movimento con l'accelerometro
		player_script.use_accelerometer = save.use_accelerometer;

		//porto l'ombra sulla posizione della macchina
		shadows.transform.position = player_script.transform.position;
	}
	#endregion
}

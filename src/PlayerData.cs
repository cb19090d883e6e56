/*
 * Keeps player progress and settings in one object that survives scene changes, and reads and
 * writes the Save record as a binary file under the app's persistent data path. Other scripts find
 * this object and use its save fields and session flags. Static helpers reach it through a static
 * reference set in Awake, which they use to schedule local notifications. It also maps car enum
 * values to prefab names, picks the font for the current language, builds the localized default
 * users and routes scene changes through a loading scene.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class MKUser
{
    public string user_id, name;
    public Texture avatar;
}

public class PlayerData : MonoBehaviour 
{
    public Save save;
    public bool force_direction_tutorial;
    public MKServices2015 mk_services;

	public static int MAX_CARS;
	public static int MAX_LEVELS;

    [HideInInspector] public bool going_to_main_menu;
    [HideInInspector] public bool playing_multiplayer = false;
    [HideInInspector] public int multiplayer_first_stars;
    [HideInInspector] public bool multiplayer_first_player_turn = true;
    [HideInInspector] public int[] bonus_rewards_for_race;
    [HideInInspector] public float current_difficulty_modifier;
    [HideInInspector] public Vector3 lastCarSelectedPos = new Vector3(0f,0f,0f);
    [HideInInspector] public Quaternion lastCarSelectedRot;
    [HideInInspector] public bool photo_available;
    [HideInInspector] public int current_track_idx = -1;
    [HideInInspector] public int last_position_reach;
    [HideInInspector] public string current_selected_name;
    [HideInInspector] public Texture current_selected_avatar;
    [HideInInspector] public MKUser[] user_list;
    [HideInInspector] public MKUser[] active_users;
    [HideInInspector] public string level_to_load;

    public GameObject[] car_prefabs;
    public Texture default_avatar_img;

    /// <summary>
    /// Set in Awake so static methods such as RandomNotificationMessage can read the save; those
    /// methods rely on Awake having run first.
    /// </summary>
    static PlayerData current_player_data;
    const string SAVE_NAME = "EVVITRA_2015_SAVE";
    /// <summary>
    /// Stays true until SetLocalNotifications first runs, so focus events schedule nothing before
    /// then.
    /// </summary>
    static bool first_time = true;

    public static int RACES_BETWEEN_ADVERTISEMENT_POPUP = 4;

    public Font normal_font;
    public Font pl_ru_font;

	void Awake () 
    {
        DontDestroyOnLoad(this);
        active_users = new MKUser[2];
        mk_services = FindObjectOfType<MKServices2015>();

        current_player_data = this;

        Load();
        // Awake forces the advertisement counter to 1 after loading. Start then loads again, and
        // when a file exists that replaces the save object, including this value.
        save.races_until_mkapp_advertisement = 1;

        Localization.setLanguage(save.selected_language);
        CreateDefaultUsers();
	}

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus == true && first_time == false)
        {
            SetLocalNotifications();
        }
    }

    static string RandomNotificationMessage()
    {
        int rand = 4;

        // Random.Range with ints excludes the max. With all cars and all levels unlocked, the
        // message is 3 or 4. With only all cars unlocked, 2, 3 or 4 is drawn and 2 becomes 1,
        // giving 1, 3 or 4. Otherwise any of 1 to 4 can come up. Every branch overwrites the
        // starting value of 4.
        if (current_player_data.save.cars_unlocked == MAX_CARS && current_player_data.save.map_nodes_unlocked == MAX_LEVELS)
        {
            rand = Random.Range(3, 5);
        }
        else if (current_player_data.save.cars_unlocked == MAX_CARS)
        {
            rand = Random.Range(2, 5);
            if (rand == 2)
                rand = 1;
        }
        else
        {
            rand = Random.Range(1, 5);
        }

        return Localization.getTextNormal("EvviTra.push_notification_" + rand);
    }
    
    public static void SetLocalNotifications()
    {
        first_time = false;

        //Delete all
        for (int i = 1; i <= 6; i++)
            MKServices2015.DeleteLocalNotification(i);

        int day = 24 * 3600;//86400
       
        // The six reminders fire after 1, 7, 15, 30, 60 and 90 days with ids 1 to 6, and each
        // draws its own random message.
        MKServices2015.AddLocalNotification("Magic Lanrezo Race",RandomNotificationMessage(), day, 1);
        MKServices2015.AddLocalNotification("Magic Lanrezo Race",RandomNotificationMessage(), 7 * day, 2);
        MKServices2015.AddLocalNotification("Magic Lanrezo Race",RandomNotificationMessage(), 15 * day, 3);
        MKServices2015.AddLocalNotification("Magic Lanrezo Race",RandomNotificationMessage(), 30 * day, 4);
        MKServices2015.AddLocalNotification("Magic Lanrezo Race",RandomNotificationMessage(), 60 * day, 5);
        MKServices2015.AddLocalNotification("Magic Lanrezo Race",RandomNotificationMessage(), 90 * day, 6);
    }

	void Start () 
    {
        Load();
        Localization.setLanguage(save.selected_language);
        CreateDefaultUsers();
       
        SetAudioActive(save.audio_is_active);
        going_to_main_menu = true;
        photo_available = false;

        // Start sends the app to the main menu through the loading scene.
        LoadScene("MainMenu");
	}
	
    public string GetCarPrefabName(CarsNames car)
    {
        switch (car)
        {
            case CarsNames.PINCAR_ORANGE:  return "PinCars_2";
            case CarsNames.PINCAR_RED:     return "PinCars_4";
            case CarsNames.PINCAR_YELLOW:  return "PinCars_3";
            case CarsNames.PINCAR_ZEBRA:   return "PinCars_1";

            case CarsNames.MONSTER_RED:    return "Monsterjam_rosso";
            case CarsNames.MONSTER_GREEN:  return "Monsterjam_verde";
            case CarsNames.MONSTER_BLUE:   return "Monsterjam_blu";

            case CarsNames.HIDING_GREEN:   return "HidingRacers_1";
            case CarsNames.HIDING_YELLOW:  return "HidingRacers_2";

            case CarsNames.GOGANS_CROC:    return "Gogans_cocco";
            case CarsNames.GOGANS_RHINO:   return "Gogans_rino";
            case CarsNames.GOGANS_TIGER:   return "Gogans_tigre";
            case CarsNames.GOGANS_WOLF:    return "Gogans_lupo";

            // Car values not listed return the literal ERROR instead of throwing.
            default: return "ERROR";
        }
    }

    public void AddStarsToTotal(int num)
    {
        // This adds only to the pending count, not to total_stars_num.
        save.stars_ready_to_add += num;
    }

    public void SetAudioActive(bool sfx_active)
    {
        save.audio_is_active = sfx_active;
        // AudioListener.volume is global, so this mutes or restores every sound at once.
        if (sfx_active)
            AudioListener.volume = 1.0f;
        else
            AudioListener.volume = 0.0f;
    }

    public void LoadScene(string scene_name)
    {
        level_to_load = scene_name;
        // Every scene change passes through LoadingScreen, and the real target waits in
        // level_to_load.
        Application.LoadLevel("LoadingScreen");
    }

	// ----------------------------------------------------------------------------------------------- LOADING / SAVING
    public void Save()
	{
		// Save and Load share this fixed file name under Application.persistentDataPath.
		string file_path = Application.persistentDataPath+"/"+SAVE_NAME+".dat";
		BinaryFormatter bf = new BinaryFormatter();
		FileStream local_file = File.Open( file_path , FileMode.OpenOrCreate);
		bf.Serialize(local_file, save );
		local_file.Close();
	}
	
	public void Load()
	{
		string file_path = Application.persistentDataPath + "/" + SAVE_NAME+".dat";
		// With no file, save keeps its current object, so its values stay in effect until the
		// first Save writes them.
		if(File.Exists(file_path))
		{
			BinaryFormatter bf = new BinaryFormatter();
			// The binder lets deserialization create only Save and CarsNames. Any other type name
			// in the file throws SerializationException, which Load does not catch.
			bf.Binder = new SaveBinder();
			FileStream local_file = File.Open(file_path,FileMode.Open);
			save = (Save)bf.Deserialize(local_file);
			local_file.Close();
		}
	}

    sealed class SaveBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(Save).FullName) return typeof(Save);
            if (typeName == typeof(CarsNames).FullName) return typeof(CarsNames);
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }

    public void CreateTestUsers()
    {
        // Builds seven placeholder users with ids id0 to id6, and only the first gets a distinct
        // name.
        int users_to_add = 7;
        user_list = new MKUser[users_to_add];
        for (int i = 0; i < user_list.Length; ++i) 
        {
            MKUser new_user = new MKUser();
            new_user.avatar = default_avatar_img;

            if(i == 0)
                new_user.name = "Genitore";
            else
                new_user.name = "Figlio " + i;

            new_user.user_id = "id" + i;

            user_list[i] = new_user;
        }
    }

    public void CreateDefaultUsers()
    {
        int users_to_add = 2;
        // Each default user goes into both active_users and user_list as the same object, so a
        // rename shows in both. active_users must already have its two slots from Awake.
        user_list = new MKUser[users_to_add];
        for (int i = 0; i < users_to_add; ++i)
        {
            MKUser new_user = new MKUser();
            new_user.avatar = default_avatar_img;
            new_user.name = Localization.getText("EvviTra.Giocatore_" + (i + 1));
            new_user.user_id = "default_id" + i;

            active_users[i] = new_user;
            user_list[i] = new_user;
        }
        
    }
    public void SetNameDefaultUser()
    {
        int users_to_add = 2;
        
        for (int i = 0; i < users_to_add; ++i)
        {
            // Assumes user_list holds at least two entries, as CreateDefaultUsers leaves it; after
            // a language change this relocalizes those names in place.
            user_list[i].name = Localization.getText("EvviTra.Giocatore_" + (i + 1));
        }

    }

    public  Font GetFont()
    {
        // Polish and Russian get pl_ru_font; every other value, including the unset default, gets
        // normal_font.
        if ((save.selected_language == "pl") || (save.selected_language == "ru"))
            return pl_ru_font;
        else 
            return normal_font;
    }
}

/// <summary>
/// PlayerData writes this class with BinaryFormatter, so its fields make up the stored record.
/// </summary>
[System.Serializable]
public class Save
{
    public int total_stars_num;
    public int stars_ready_to_add;
    public int map_nodes_unlocked;
    public int starting_cars_num;
    public int cars_unlocked;

    public CarsNames car_selected;
    public CarsNames car_selected_player2;

    public bool tutorial_left_done;
    public bool tutorial_right_done;

    public bool audio_is_active;
    
    public bool use_accelerometer;
    public bool need_to_ask_controls;

    public string last_user_name;

    public bool need_to_ask_camera_permission;

    public string selected_language;

    public int races_until_mkapp_advertisement;

    /// <summary>
    /// A fresh save starts with one map node and five cars unlocked, audio on, on-screen buttons
    /// and no language chosen. The advertisement countdown takes RACES_BETWEEN_ADVERTISEMENT_POPUP,
    /// which starts at 4.
    /// </summary>
    public Save()
    {
        total_stars_num = 0;
        stars_ready_to_add = 0;
        map_nodes_unlocked = 1;
        starting_cars_num = 5;
        cars_unlocked = starting_cars_num;

		car_selected = CarsNames.GOGANS_WOLF;
        car_selected_player2 = CarsNames.MONSTER_BLUE;

        tutorial_left_done = false;
        tutorial_right_done = false;

		audio_is_active = true;

        use_accelerometer = false;
        need_to_ask_controls = true;

        last_user_name = string.Empty;

        need_to_ask_camera_permission = true;

        selected_language = Localization.NO_SET_LANGUAGE; 

        races_until_mkapp_advertisement = PlayerData.RACES_BETWEEN_ADVERTISEMENT_POPUP;
    }
};

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class manages all the logic of selecting level on the
/// level selection scene. Thi includes unlocking the next levels,
/// have animations for doing so, as well as updating and changing
/// the states if other it's objects.
/// </summary>
public class TrackSelection : MonoBehaviour {

    private PlayerData player_data;

    private Save save;

    private CarSelection garage;

    private Canvas track_selection_gui;

    private GameObject cam;

    public GameObject[] track_elements;

    private AudioController audio_controller;

    private MenuCameraController cam_script;

    private GameObject mkapp_advert;

    [HideInInspector]
    public GameObject back_button;
    [HideInInspector]
    public Vector3 camera_offset;

    private GameObject star_filler;
    private GameObject star_filler_small;
    private Text stars_to_add_num_text;
    private Text stars_num_next_text;
    private int stars_to_unlock_next;
    private Vector3 stars_anim_filler_scale;
    private Vector3 stars_anim_stars_to_add_num;
    public float time_to_transfer_stars = 1.5f;

    private GameObject unlock_star;

    private float last_track_hint_timer;

    private GameObject latest_unlocked_level;

    private TrackSelectionContainer unlocked_now;

    private Vector3 desired_camera_position;

    private MKServices2015 mk_services;

    private float unlocking_timer;

    private bool growing_star;

    private GameObject gui_star;
    private GameObject gui_star_small;

	// Use this for initialization
	void Awake () {

        mk_services = FindObjectOfType<MKServices2015>();

        player_data = FindObjectOfType<PlayerData>();
        save = player_data.save;

        garage = FindObjectOfType<CarSelection>();

        track_selection_gui = GameObject.Find("GUI_SelectTrack").GetComponent<Canvas>();

        mkapp_advert = GameObject.Find("SPOT");
        mkapp_advert.SetActive(false);

        cam = GameObject.Find("CameraGuide");
        cam_script = cam.GetComponent<MenuCameraController>();

        audio_controller = FindObjectOfType<AudioController>();

        back_button = GameObject.Find("Button_back_st");

        star_filler = GameObject.Find("Star_Filler");
        star_filler_small = GameObject.Find("Star_Filler_Small");
        stars_to_add_num_text = GameObject.Find("Star_Number_txt").GetComponent<Text>();
        stars_num_next_text = GameObject.Find("Star_target_txt").GetComponent<Text>();

        unlock_star = GameObject.Find("LevelUnlockStar");

        gui_star = GameObject.Find("Star_counter");
        gui_star_small = GameObject.Find("Star_counter_small");

        // Track count is taken from the scene array, so adding or removing track elements in the
        // inspector changes the level cap without code changes.
        PlayerData.MAX_LEVELS = track_elements.Length;
	}

    void Start(){

        GameObject POS = GameObject.Find("POS_SelectTrack");
        // The offset is measured against the first track and reused for every track, so the marker
        // sits the same distance from whichever track the camera moves to.
        camera_offset = POS.transform.position - track_elements[0].transform.position;

        // -1 means no target chosen yet; UnlockTrackElements only picks the first locked track's
        // requirement while the value is negative, so it must be reset before each call.
        stars_to_unlock_next = -1;

        // Must run before SetupUnlockStar, which divides by stars_to_unlock_next and needs the
        // fresh target.
        UnlockTrackElements();

        SetupUnlockStar();

        PlaceMarkerObjectInDesiredCameraPosition();

        last_track_hint_timer = 5f;
    }

    void Update(){
        
        if (track_selection_gui.enabled) {

            //Hint for latest track in case that you got stuck in the middle of the map
            //and closed it, now you don't remember what track was the latest
            UpdateLastTrackHint();

            /*** UNLOCKING LOGIC START ***/
            //If it has enough stars to unlock next, every frame while not already unlocking something stars text gets updated.
            if (growing_star) {
                // Runs before the unlock check so the star count in the save is updated in the
                // same frame the animation finishes.
                UpdateUnlockingSequence();
            }

            //When number of total stars is bigger than to next unlock, start unlocking process
            if (unlocked_now == null && save.total_stars_num >= stars_to_unlock_next && !track_selection_gui.GetComponent<Animation>().isPlaying) {
                // With every track unlocked stars_to_unlock_next stays -1, so this condition holds
                // on each frame, but UnlockNextNode returns early once map_nodes_unlocked reaches
                // the track count. Waiting on the GUI animation keeps an unlock from starting
                // while the star panel is still exiting.
                UnlockNextNode();
            }

            //Unlocks hidden track elements it's car or the cube to the texture
            if (unlocked_now != null && unlocked_now.UpdateUnlocking()) {

                //At this point unlocking animation is done
                latest_unlocked_level = unlocked_now.gameObject;

                // Clearing this before UnlockTrackElements lets the next frame's check start a
                // further unlock if leftover stars already cover the new target.
                unlocked_now = null;

                //Set stars to unlock next again
                stars_to_unlock_next = -1;

                //Update all objects (locked positions and so forth)
                UnlockTrackElements();

                SetupUnlockStar();
            }

            //When star animation it's done hide the star animation
            if (unlock_star.activeInHierarchy && !unlock_star.GetComponentInChildren<Animation>().isPlaying) {

                // The unlock star is a one-shot effect; it is hidden once its child animation
                // stops so the advert check below can run.
                unlock_star.SetActive(false);
            }
            /*** UNLOCKING LOGIC END ***/


            //Check if the CALNELIA app advertisement it's enabled and if gets disable it's still not
            //installed.
            if (mk_services.SERVICE_STATUS != MKStatus.MKSTATUS_INSTALLED && player_data.save.races_until_mkapp_advertisement <= 0
                && unlocked_now == null && !unlock_star.activeInHierarchy) {
                // The advert only opens while no unlock is running and the unlock star is hidden,
                // so it never covers an unlock animation.
                OpenMKAppAdvert();
                // The counter is reset and saved straight away so the advert does not reopen on
                // the next frame.
                player_data.save.races_until_mkapp_advertisement = PlayerData.RACES_BETWEEN_ADVERTISEMENT_POPUP;
                player_data.Save();
            }


        }

    }

    /// <summary>
    /// Unlocks track elements based on all elements this size. Changes number and lock sprite based on 
    /// how many levels are unlocked and changes visual lock sprite, number and locks the car.
    /// </summary>
    public void UnlockTrackElements(){

        for (int i = 0; i < track_elements.Length; i++) {

            GameObject e = track_elements[i];
            TrackSelectionContainer t = e.GetComponent<TrackSelectionContainer>();
            // Numbers are 1-based for display; index 0 shows as "01".
            t.SetNumber(i + 1);

            //Lock number and image lock if your level isn't unlocked yet
            t.SetLock(i >= save.map_nodes_unlocked);

            //If you don't have track to unlock set reference to next level stars
            if (stars_to_unlock_next < 0 && i >= save.map_nodes_unlocked) {
                
                // Only the first locked track sets the target, because stars_to_unlock_next stops
                // being negative after it.
                stars_to_unlock_next = t.stars_required;

                //if you have enough stars, set camera position desired to the next track element
                if (save.stars_ready_to_add + save.total_stars_num >= stars_to_unlock_next) {
                    // The camera aims at the next locked track only when pending plus banked stars
                    // will unlock it. For example, with 4 banked, 3 pending and 6 required it aims
                    // there; a later unlocked track index cannot override this because unlocked
                    // tracks come first in the loop.
                    desired_camera_position = t.transform.position;
                }
            }

            if (i < save.map_nodes_unlocked) {
                latest_unlocked_level = t.gameObject;

                // Ends on the last unlocked track, which is also the one the hint animation
                // replays.
                desired_camera_position = t.transform.position;
            }
        }

        //Update next stars text
        stars_num_next_text.text = stars_to_unlock_next.ToString();
    }

    /// <summary>
    /// Inits star progress bar with zero to next level and the remaining stars for the next level in text.
    /// </summary>
    public void SetupUnlockStar() {

        // With every track unlocked, pending stars are dropped and not animated.
        if (save.map_nodes_unlocked >= track_elements.Length) {
            save.stars_ready_to_add = 0;
        }

        //Get start progress bar value prior to adding stars
        float relative_total_stars = Mathf.Clamp01((float)save.total_stars_num / stars_to_unlock_next);
        // The fill ratio is clamped to 0..1, so banked stars above the target show as a full star.
        // With the target at -1 the ratio is negative and clamps to 0.
        star_filler.transform.localScale = new Vector3(relative_total_stars, relative_total_stars, relative_total_stars);
        star_filler_small.transform.localScale = new Vector3(relative_total_stars, relative_total_stars, relative_total_stars);

        //If you have stars to add calculate progress bar value after adding
        if (save.stars_ready_to_add > 0) {
            stars_to_add_num_text.gameObject.SetActive(true);

            gui_star.SetActive(true);
            gui_star_small.SetActive(true);
            stars_to_add_num_text.text = save.stars_ready_to_add.ToString();

            //Will be used for linear interpolation during unlocking sequence, from 0(x) to 1(y) for star filling
            stars_anim_filler_scale = new Vector3(relative_total_stars, Mathf.Clamp01(((float)save.total_stars_num + save.stars_ready_to_add) / stars_to_unlock_next), 0f);

            //Same LERP, but for increasing stars num for the text, which will increment to add it's value
            stars_anim_stars_to_add_num = new Vector3(save.stars_ready_to_add, 0f, 0f);

            //Start timer and LERPS anim at 0
            unlocking_timer = 0f;

            // With no locked track left there is nothing to grow towards, so the animation and
            // back-button lock are skipped.
            if (stars_to_unlock_next != -1) {
                growing_star = true;
                back_button.SetActive(false);
            }

        } else {
            stars_to_add_num_text.text = "0";

            track_selection_gui.GetComponent<Animation>().Play("SelectTrackStarExit");
            back_button.SetActive(true);
        }

        unlock_star.SetActive(false);

    }

    public void UpdateUnlockingSequence(){

        //Increment LERP counter based on deltatime and timer to flip from 0 to 1 based on that number
        stars_anim_filler_scale.z += Time.deltaTime / time_to_transfer_stars;
        // z goes up by deltaTime/time_to_transfer_stars, so it reaches 1, where the sequence
        // ends, after time_to_transfer_stars seconds.
        stars_anim_stars_to_add_num.z += Time.deltaTime / time_to_transfer_stars;

        float current_star_filler = Mathf.Lerp(stars_anim_filler_scale.x, stars_anim_filler_scale.y, stars_anim_filler_scale.z);
        Vector3 current_star_filler_scale = star_filler.transform.localScale;
        current_star_filler_scale.x = current_star_filler;
        current_star_filler_scale.y = current_star_filler;
        star_filler.transform.localScale = current_star_filler_scale;

        // The text lerps from 0 up to the pending count on top of banked stars, capped at the
        // target so it never shows more than is needed.
        int current_star_number = (int)Mathf.Lerp(stars_anim_stars_to_add_num.y, stars_anim_stars_to_add_num.x, stars_anim_stars_to_add_num.z) + save.total_stars_num;
        if (current_star_number > stars_to_unlock_next) {
            current_star_number = stars_to_unlock_next;
        }

        stars_to_add_num_text.text = current_star_number.ToString();

        // With every track unlocked the sequence finishes at once on its first frame.
        if (stars_anim_stars_to_add_num.z >= 1f || save.map_nodes_unlocked >= track_elements.Length) {

            //After animation it's done Update the save, and update the texts
            save.total_stars_num += save.stars_ready_to_add;
            // The target is subtracted from the new total, so the surplus beyond one unlock
            // carries over as pending. For example, 4 banked, 9 pending and a target of 10 leave
            // 13 total and 3 pending; short of the target the negative rest is clamped to zero.
            save.stars_ready_to_add = save.total_stars_num - stars_to_unlock_next;
            if (save.stars_ready_to_add < 0 || save.map_nodes_unlocked >= track_elements.Length) {
                save.stars_ready_to_add = 0;
            }
            star_filler_small.transform.localScale = current_star_filler_scale;
           

            //Hide UI if you have enough stars to unlock or not
            if (save.total_stars_num < stars_to_unlock_next && save.map_nodes_unlocked < track_elements.Length) {
                // Short of the target, the star panel exits and the back button returns; otherwise
                // the panel stays for the unlock that Update starts next.
                track_selection_gui.GetComponent<Animation>().Play("SelectTrackStarExit");
                back_button.SetActive(true);
            } else {
                stars_to_add_num_text.gameObject.SetActive(false);

                gui_star.SetActive(false);
                gui_star_small.SetActive(false);
            }

            growing_star = false;

            player_data.Save();

        }
    }

    /// <summary>
    /// When total number of stars is greater than stars level, we unlock everything for the
    /// next level and update textures with UnlockTrackElements.
    /// </summary>
    public void UnlockNextNode(){

        // Any unlock still in progress is forced to finish before the next one starts.
        if (unlocked_now != null) {
            unlocked_now.SetLock(false);
        }

        //Don't unlock anything if you don't have track element left
        if (save.map_nodes_unlocked >= track_elements.Length) {
            return;
        }

        TrackSelectionContainer container = track_elements[save.map_nodes_unlocked].GetComponent<TrackSelectionContainer>();
        // Incrementing before the unlock sequence finishes means a later UnlockTrackElements
        // already treats this track as unlocked.
        save.map_nodes_unlocked++;
        unlocked_now = container;

        container.StartUnlockSequence();

        //If track is unlocking car, get more cars now
        if (container.unlocks_car) {
            save.cars_unlocked++;

            garage.UnlockCars();
        }

        //Saves the state of total stars so far and resets for the next one
        save.total_stars_num = 0;
        star_filler_small.transform.localScale = Vector3.zero;

        player_data.Save();
        
        GameObject POS = GameObject.Find("POS_SelectTrack");
        // Uses the same offset as Start, so the camera framing matches the initial placement.
        POS.transform.position = container.transform.position + camera_offset;
        cam_script.SetDestination(POS.transform);

        //Start unlock star animation
        unlock_star.SetActive(true);
        unlock_star.transform.position = container.gameObject.transform.position;
        unlock_star.GetComponentInChildren<Animation>().Play();
    }

    public void PlaceMarkerObjectInDesiredCameraPosition(){

        GameObject POS = GameObject.Find("POS_SelectTrack");
        POS.transform.position = camera_offset + desired_camera_position;
    }

    public void UpdateLastTrackHint(){

        if (cam_script.selected_track == null && !player_data.playing_multiplayer && last_track_hint_timer >= 0f) {
            last_track_hint_timer -= Time.deltaTime;
            if(last_track_hint_timer < 0f) {
                // Replays every 3.5 s after the first 5 s while no track is selected; the timer
                // only counts down while it is non-negative.
                latest_unlocked_level.GetComponent<Animation>().Play("Cube_Selected");
                last_track_hint_timer = 3.5f;
            }
        }
    }

    /// <summary>
    /// In case you don't have the CALNELIA app installed, this method will populate the MKapp advertisement menu.
    /// </summary>
    public void OpenMKAppAdvert(){

        //Hide any gui that's over the black screen
        back_button.SetActive(false);

        mkapp_advert.SetActive(true);
        cam_script.SetPannableZone(false);

        Text spot_text = GameObject.Find("GUI_SelectTrack/SPOT/text_1").GetComponent<Text>();
        spot_text.text = Localization.getText("MKChallenge.spot_1");
        spot_text.font = player_data.GetFont();

        spot_text = GameObject.Find("GUI_SelectTrack/SPOT/text_2").GetComponent<Text>();
        spot_text.text = Localization.getText("MKChallenge.spot_2");
        spot_text.font = player_data.GetFont();

        spot_text = GameObject.Find("GUI_SelectTrack/SPOT/text_3").GetComponent<Text>();
        spot_text.text = Localization.getText("MKChallenge.spot_3");
        spot_text.font = player_data.GetFont();

        // These GameObject.Find paths depend on the SPOT hierarchy under GUI_SelectTrack; renaming
        // any child throws a null reference here.
        spot_text = GameObject.Find("GUI_SelectTrack/SPOT/_text_for_parent").GetComponent<Text>();
        spot_text.text = Localization.getText("MKChallenge.spot_4");
        spot_text.font = player_data.GetFont();

        spot_text = GameObject.Find("GUI_SelectTrack/SPOT/b_download/_text").GetComponent<Text>();
        spot_text.text = Localization.getText("MKChallenge.spot_button");
        spot_text.font = player_data.GetFont();
    }

    /// <summary>
    /// After advertisement it's closed unhides back button and allows for motion again.
    /// </summary>
    public void CloseMKAppAdvert(){
        back_button.SetActive(true);
        mkapp_advert.SetActive(false);
        cam_script.SetPannableZone(true);
    }

    /// <summary>
    /// Incase you wanna see how the map looks unlocked, do this command when playing on the editor
    /// by using the Console implementation and adding the command there :).
    /// </summary>
    public void CheatUnlockAll(){
        for (int i = 0; i < track_elements.Length; i++) {
            track_elements[i].GetComponent<TrackSelectionContainer>().SetLock(false);
        }
    }

}

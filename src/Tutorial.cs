using UnityEngine;

/// <summary>
/// This scripts runs the tutorial left and right for the very first time. Note that if you don't unlock this tutorial
/// in the beginning, but in the middle of the race it will look weird.
/// </summary>
public class Tutorial : MonoBehaviour {

    private bool tutorial_required;
    private PlayerData player_data;

    private Save save;

    private CarRun player_script;

    private Animator anim;

    private TUTORIAL_STATE tutorial_state;

    private float timer;

    private UIController ui_controller;

    private RaceLogic race_logic;

    void Awake () {

        anim = GetComponent<Animator>();

        player_data = FindObjectOfType<PlayerData>();

        save = player_data.save;

        ui_controller = FindObjectOfType<UIController>();

        race_logic = FindObjectOfType<RaceLogic>();

        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

    }

    void Start () {
        // A player who has done both directions skips the tutorial entirely, and the component
        // disables itself.
        if (save.tutorial_left_done&&save.tutorial_right_done) {
            EndTutorial();
        }
        tutorial_state = TUTORIAL_STATE.WAITING;
    }

    void Update(){

        // The tutorial is paused while the start minigame runs, so time scale is not changed
        // during it.
        if(race_logic.start_minigame_active){
            return;
        }

        switch(tutorial_state){
            case TUTORIAL_STATE.WAITING:
                CheckInputForTutorial();
                break;
            case TUTORIAL_STATE.WAITING_LEFT:
                
                // Unscaled time is used because the time scale is being driven towards zero;
                // scaled delta would stall the countdown. Time scale slides from 1 to 0 over one
                // real second and stays frozen until the press.
                timer -= Time.unscaledDeltaTime;

                timer = Mathf.Clamp01(timer);
                Time.timeScale = timer;

                if(ui_controller.IsLeftPressed()){
                    save.tutorial_left_done = true;
                    tutorial_state = TUTORIAL_STATE.PRESSING_LEFT;
                    timer = 0f;
                    anim.Play("stop");
                }

                break;
            case TUTORIAL_STATE.PRESSING_LEFT:
                // After the press, time scale climbs back to 1 over one real second before the
                // tutorial listens again.
                timer += Time.unscaledDeltaTime;
                Time.timeScale = Mathf.Clamp01(timer);

                if(timer>=1f){
                    tutorial_state = TUTORIAL_STATE.WAITING;
                }
                break;
            case TUTORIAL_STATE.WAITING_RIGHT:
                timer -= Time.unscaledDeltaTime;

                timer = Mathf.Clamp01(timer);
                Time.timeScale = timer;

                if(ui_controller.IsRightPressed()){
                    save.tutorial_right_done = true;
                    tutorial_state = TUTORIAL_STATE.PRESSING_RIGHT;
                    timer = 0f;
                    anim.Play("stop");
                }
                break;
            case TUTORIAL_STATE.PRESSING_RIGHT:
                timer += Time.unscaledDeltaTime;
                Time.timeScale = Mathf.Clamp01(timer);

                if(timer>=1f){
                    tutorial_state = TUTORIAL_STATE.WAITING;
                }
                break;
            case TUTORIAL_STATE.DONE:
                EndTutorial();
                break;
        }
    }

    enum TUTORIAL_STATE{
        WAITING,
        WAITING_LEFT,
        PRESSING_LEFT,
        WAITING_RIGHT,
        PRESSING_RIGHT,
        DONE
    }

    /// <summary>
    /// Starts a tutorial section and plays its hint animation; while waiting for the press the time scale
    /// decreases gradually.
    /// </summary>
    /// <param name="tut">Tut.</param>
    private void StartTutorialSection(TUTORIAL_STATE tut){
        tutorial_state = tut;
        timer = 1.0f;

        if(tut == TUTORIAL_STATE.WAITING_LEFT){
            anim.Play("Left");
        }else{
            anim.Play("Right");
        }
    }

    /// <summary>
    /// First tutorial logic for showing the player what to do, about pressing the corrector
    /// to not make him obligated to press by himself.
    /// </summary>
    private void CheckInputForTutorial(){

        if(player_script.IsCorrectingDirection()){
            float angle = player_script.GetCorrectDirectionAngle();

            //Left tutorial section started
            if(angle < 0){
                // A negative correction angle starts the left section and a positive one the
                // right; each plays only until its direction is done once.
                if(!save.tutorial_left_done){
                    StartTutorialSection(TUTORIAL_STATE.WAITING_LEFT);
                }
            }

            //Right tutorial section started
            if(angle > 0){
                if(!save.tutorial_right_done){
                    StartTutorialSection(TUTORIAL_STATE.WAITING_RIGHT);
                }
            }
        }

        //Don't need to do tutorial, it's just for automatic corrector of tracks
        if(!player_data.force_direction_tutorial){
            if(ui_controller.IsRightPressed()){
                save.tutorial_right_done = true;
            }

            if(ui_controller.IsLeftPressed()){
                save.tutorial_left_done = true;
            }
        }

        if(save.tutorial_right_done && save.tutorial_left_done){
            tutorial_state = TUTORIAL_STATE.DONE;
        }

    }

    /// <summary>
    /// After everything is done, just disable this component :)
    /// </summary>
    void EndTutorial(){
        anim.Play("stop");

        tutorial_state = TUTORIAL_STATE.DONE;

        // Disabling the component stops Update; IsTutorialRunning reports this same enabled flag.
        this.enabled = false;
    }

    /// <summary>
    /// Is the tutorial running?
    /// </summary>
    public bool IsTutorialRunning(){
        return this.enabled;
    }

}

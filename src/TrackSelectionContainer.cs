using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For each track element, this script contains information about each of the tracks in terms of labels, stars needed
/// and so forth. This script also has several methods defining actions during the locking/unlockin logic.
/// Each track within this script has different unlocking phases for unlocking purposes.
/// </summary>
public class TrackSelectionContainer : MonoBehaviour{

    private TrackSelection track_selection;

    //Lock object for changing sprite state
    private GameObject cube;
    private GameObject locked_img;

    //Text information for the track number
    private GameObject number;
    private Text number_txt;

    private Save save;

    public GameObject car_obj;

    [HideInInspector]
    public UnlockingStatus unlocking_phase;
    private float unlocking_timer;

    public int track_idx;
    public string track_name;

    public float difficulty_multiplier = 1f;

    public int stars_required;
    public int[] bonus_rewards;

    [HideInInspector]
    public bool unlocks_car;

    /// <summary>
    /// Gets the references to the save, the lock, the cube and the number objects
    /// of this track element.
    /// </summary>
    void Awake(){

        save = FindObjectOfType<PlayerData>().save;

        // Whether a track unlocks a car depends only on whether car_obj is assigned in the
        // inspector.
        unlocks_car = car_obj != null;

        track_selection = FindObjectOfType<TrackSelection>();

        // GetComponentsInChildren includes this object's own transform; the last child named
        // "Lock" or "Cube" wins.
        Transform[] child_transforms = GetComponentsInChildren<Transform>();

        //get Lock and cube object references for unlocking track state
        for (int i = 0; i < child_transforms.Length; i++) {
            if (child_transforms[i].name == "Lock") {
                this.locked_img = child_transforms[i].gameObject;
            }
            if (child_transforms[i].name == "Cube") {
                this.cube = child_transforms[i].gameObject;
            }
        }

        RectTransform[] child_rects = GetComponentsInChildren<RectTransform>();

        for (int i = 0; i < child_rects.Length; i++) {
            if (child_rects[i].name == "Level_number") {
                number = child_rects[i].gameObject;
                number_txt = child_rects[i].GetComponentInChildren<Text>();
            }
        }

    }

    /// <summary>
    /// Locks or unlocks all components from a track element, setting the lock image
    /// and lock number.
    /// </summary>
    /// <param name="locked">If set to <c>true</c> locked.</param>
    public void SetLock(bool locked){
        // Awake must have found Cube, Lock and Level_number, or this throws.
        cube.SetActive(!locked);
        number.gameObject.SetActive(!locked);
        locked_img.SetActive(locked);

        if(locked){
            unlocking_phase = UnlockingStatus.LOCKED;
        }else{
            unlocking_phase = UnlockingStatus.UNLOCKED;
        }

        // The car is only ever locked from here; unlocking it is left to the garage's UnlockCars.
        if(unlocks_car && locked){
            car_obj.GetComponentInChildren<CarSelectionContainer>().SetLock(locked);
        }
    }

    public void SetNumber(int num){
        // "D2" pads to two digits, so 7 shows as "07"; 100 or more shows all its digits.
        number_txt.text = num.ToString("D2");
    }

    /// <summary>
    /// Returns true if there are any locks on the track
    /// </summary>
    public bool IsLocked(){
        // Any in-progress phase counts as locked.
        return unlocking_phase != UnlockingStatus.UNLOCKED;
    }

    /// <summary>
    /// Marks this track element as starting to unlock; the animations are then played
    /// by UpdateUnlocking.
    /// </summary>
    public void StartUnlockSequence(){
        unlocking_phase = UnlockingStatus.UNLOCKING_NOW;
    }

    /// <summary>
    /// Called from the tracks to track element container, this gets called every frame to track
    /// for each individual unlocking animation phase. This tasks include Change cube texture from
    /// locked to unlocked, play car locking animation or change unlocking phase if it's lock animation
    /// had ended.
    /// </summary>
    public bool UpdateUnlocking(){

        // Called once per frame. Each branch moves one phase, and true is returned only on the
        // frame the cube animation has ended, so the caller finishes the unlock exactly once.
        if(unlocking_phase == UnlockingStatus.UNLOCKING_NOW){
            // A car unlock plays the car animation first, then the cube animation; without a car
            // the sequence goes straight to the cube.
            unlocking_timer = 0f;

            if(unlocks_car){

                unlocking_phase = UnlockingStatus.CAR_ANIM;

                //Get reference for car animation if there's any on this object
                Animation anim = car_obj.GetComponentInChildren<Animation>();
                anim.Play("car_unlock");

            }else{
                unlocking_phase = UnlockingStatus.CUBE_ANIM;

                GetComponent<Animation>().Play("Cube_Unlocking");
            }
            
        }else if(unlocking_phase == UnlockingStatus.CAR_ANIM){

            //Get reference fo the cube from car animation if there's any
            if (!car_obj.GetComponentInChildren<Animation>().isPlaying) {
                unlocking_phase = UnlockingStatus.CUBE_ANIM;

                //Let's play the cube animation because car animation is done!
                Animation cube_anim = GetComponent<Animation>();
                cube_anim.Play("Cube_Unlocking");
            }
        }else if(unlocking_phase == UnlockingStatus.CUBE_ANIM &&
            !GetComponent<Animation>().isPlaying){

            this.unlocking_phase = UnlockingStatus.UNLOCKED;

            SetLock(false);

            return true;
        }

        return false;

    }

    /// <summary>
    /// Disables back button for the transition between shopping alert dialog and
    /// it's confirmation.
    /// </summary>
    public void DisableBackButton(){
        track_selection.back_button.SetActive(false);
    }

    public enum UnlockingStatus{
        LOCKED,
        UNLOCKING_NOW,
        CAR_ANIM,
        CUBE_ANIM,
        UNLOCKED
    }
}

/*
 * Single-swipe start minigame. Start frames the camera behind the car, shows the "drag_up" hint
 * and turns on the car's pfx_gogan_start effect, playing its particle children Fx_Gogans1 to
 * Fx_Gogans3. Update compares the y of each press and release, and a swipe at least
 * screen_drag_distance pixels upward finishes the minigame: it hides the effect and hint, calls
 * StartMinigameDone, disables this component and triggers the camera's AccelerationFOV. Reset does
 * the same setup as Start after finding the Player-tagged car again.
 */
using UnityEngine;

public class StartMinigamePush : MonoBehaviour
{
    private RaceLogic race_logic;
    private CameraFollow cam;
    private CarRun player_script;

    /// <summary>
    /// Upward swipe length in screen pixels needed to count.
    /// </summary>
    public float screen_drag_distance;

    private Vector3 drag_start_pos;
    /// <summary>
    /// Qualifying swipes since the last Start or Reset.
    /// </summary>
    private int num_drags;

    private GameObject tutorial;

    private void Awake()
    {
        race_logic = GetComponent<RaceLogic>();
        cam = FindObjectOfType<CameraFollow>();
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

        tutorial = GameObject.Find("Tutorial_touch");
    }

    // Start is called before the first frame update
    void Start()
    {
        cam.transform.position = player_script.transform.position - player_script.transform.forward * cam.distance
            + Vector3.up * cam.height;
        // The look target sits above the car by cam.height times target_height_ratio.
        cam.transform.LookAt(player_script.transform.position
            + Vector3.up * cam.height * cam.target_height_ratio);
        tutorial.SetActive(true);
        tutorial.GetComponent<Animator>().Play("drag_up");

        num_drags = 0;
        player_script.pfx_gogan_start.SetActive(true);
        for (int i = 1; i <= 3; i++)
        {
            player_script.pfx_gogan_start.transform.Find("Fx_Gogans" + i).gameObject.GetComponent<ParticleSystem>().Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            drag_start_pos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Only vertical movement counts; for example a release 40 pixels higher than the
            // press, with a 100-pixel threshold, does nothing.
            float drag_distance = Input.mousePosition.y - drag_start_pos.y;

            if (drag_distance >= screen_drag_distance)
            {
                num_drags++;

                // num_drags starts at 0, so the first qualifying swipe already reaches this
                // branch.
                if (num_drags >= 1)
                {
                    player_script.pfx_gogan_start.SetActive(false);
                    race_logic.StartMinigameDone();
                    // Disabling ends input handling here until the component is enabled again.
                    this.enabled = false;
                    tutorial.SetActive(false);
                    cam.AccelerationFOV(120f, 1f);
                }
                else
                {
                    player_script.pfx_gogan_start.transform.Find("Fx_Gogans" + num_drags).gameObject.GetComponent<ParticleSystem>().Play();
                }
            }
        }
    }

    public void Reset()
    {
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

        cam.transform.position = player_script.transform.position - player_script.transform.forward * cam.distance
            + Vector3.up * cam.height;
        cam.transform.LookAt(player_script.transform.position
            + Vector3.up * cam.height * cam.target_height_ratio);
        tutorial.SetActive(true);
        tutorial.GetComponent<Animator>().Play("drag_up");

        num_drags = 0;

        if (player_script.pfx_gogan_start != null)
            player_script.pfx_gogan_start.SetActive(true);

        for (int i = 1; i <= 3; i++)
        {
            player_script.pfx_gogan_start.transform.Find("Fx_Gogans" + i).gameObject.GetComponent<ParticleSystem>().Play();
        }
    }

    /// <summary>
    /// Same camera framing as Start, but the hint is hidden instead of played.
    /// </summary>
    public void SetInitialCameraPosition()
    {
        tutorial.SetActive(false);
        cam.transform.position = player_script.transform.position - player_script.transform.forward * cam.distance
            + Vector3.up * cam.height;
        cam.transform.LookAt(player_script.transform.position
            + Vector3.up * cam.height * cam.target_height_ratio);
    }
}

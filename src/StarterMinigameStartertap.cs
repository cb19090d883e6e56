/*
 * Two-phase start minigame. First the player drags down to pull the car from 5 units ahead back to
 * its own spot; then they tap a pin placed at the car, which plays the pin's "StarterPin"
 * animation. Start places and tints the pin, disables CameraFollow and places the camera directly,
 * so this component owns the camera until the end. In Update, the drag phase maps downward drag to
 * t, decays t when released and moves on at 0.95. The tap phase raycasts against the pin and calls
 * StartMinigameDone on a hit, and while the pin animation plays the camera glides in before
 * CameraFollow is re-enabled.
 */
using UnityEngine;

public class StarterMinigameStartertap : MonoBehaviour
{
    private RaceLogic race_logic;
    private PlayerData player_data;
    private Save save;
    private CameraFollow cam;
    private CarRun player_script;

    /// <summary>
    /// Multiplier on CameraFollow's distance while this minigame frames the scene.
    /// </summary>
    public float cam_distance = 2f;

    [HideInInspector]
    public GameObject starter_item;
    public Material[] item_colors;
    private Animator anim;
    /// <summary>
    /// started is set by the pin tap, dragging_phase stays true until a full pull, and dragging is
    /// true while a finger is down in that phase.
    /// </summary>
    private bool started;
    private bool dragging_phase;
    private bool dragging;

    private GameObject tutorial;

    private Vector3 car_start_pos;
    private Vector3 car_end_pos;

    private Vector3 drag_start_pos;
    private float t;
    public float screen_drag_distance;

    private void Awake()
    {
        race_logic = GetComponent<RaceLogic>();
        cam = FindObjectOfType<CameraFollow>();
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

        player_data = FindObjectOfType<PlayerData>();
        save = player_data.save;
        starter_item = GameObject.Find("Starter_pin");
        tutorial = GameObject.Find("Tutorial_touch");
    }

    // Start is called before the first frame update
    void Start()
    {
        tutorial.SetActive(true);

        starter_item.SetActive(true);
        starter_item.transform.position = player_script.transform.position;

        Quaternion inclination = Quaternion.Euler(10f, 180f, 0f);
        starter_item.transform.rotation = player_script.transform.rotation * inclination;
        // The second player's selected car sets the color only during multiplayer when it is not
        // the first player's turn.
        SetItemColor((player_data.playing_multiplayer && !player_data.multiplayer_first_player_turn) ? save.car_selected_player2 : save.car_selected);

        cam.transform.position = starter_item.transform.position
            - player_script.transform.forward * cam.distance * cam_distance
            + Vector3.up * cam.height * 3f;
        cam.transform.LookAt(starter_item.transform.position
            + Vector3.up * cam.height * cam.target_height_ratio);

        car_end_pos = player_script.transform.position;
        // At t=0 the car is drawn 5 units ahead of where it stood, and at t=1 it is back at its
        // original spot.
        car_start_pos = player_script.transform.position + player_script.transform.forward * 5f;

        // CameraFollow stays disabled until the pin animation finishes, while this component sets
        // the camera transform itself.
        cam.enabled = false;
        anim = starter_item.GetComponent<Animator>();
        started = false;
        dragging_phase = true;
        dragging = false;

        tutorial.GetComponent<Animator>().Play("drag_down");
    }

    private void SetItemColor(CarsNames car)
    {
        int car_code = (int)car;
        // Clamping keeps the index within item_colors; for example code 7 with four materials uses
        // index 3, and negative codes use 0.
        car_code = Mathf.Clamp(car_code, 0, item_colors.Length - 1);
        starter_item.GetComponent<MeshRenderer>().material = item_colors[car_code];
    }

    // Update is called once per frame
    void Update()
    {
        if (!started)
        {
            if (dragging_phase)
            {
                if (!dragging)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        dragging = true;
                        drag_start_pos = Input.mousePosition;
                        tutorial.SetActive(false);
                    }
                    // With no finger down, t falls by 1 per second, sliding the car forward toward
                    // car_start_pos.
                    t -= Time.deltaTime;
                }
                else
                {
                    if (Input.GetMouseButton(0))
                    {
                        float drag_distance = drag_start_pos.y - Input.mousePosition.y;
                        drag_distance = Mathf.Clamp(drag_distance, 0f, screen_drag_distance);
                        // A downward drag gives a positive distance, clamped so t stays between 0
                        // and 1.
                        t = drag_distance / screen_drag_distance;
                    }
                    else
                    {
                        if (t >= 0.95f)
                        {
                            // The car snaps exactly to its original spot, because the release may
                            // have come at t between 0.95 and 1.
                            player_script.transform.position = car_end_pos;
                            dragging_phase = false;
                            tutorial.SetActive(true);
                            tutorial.GetComponent<Animator>().Play("tap");
                            // The tap hint is moved to the pin's screen position through
                            // CameraFollow's Camera component.
                            tutorial.GetComponent<RectTransform>().position
                                = cam.GetComponent<Camera>().WorldToScreenPoint(starter_item.transform.position);
                            return;
                        }
                        else
                        {
                            dragging = false;
                            tutorial.SetActive(true);
                            tutorial.GetComponent<Animator>().Play("drag_down");
                        }
                    }
                }


                Rigidbody rb = player_script.GetComponent<Rigidbody>();
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                t = Mathf.Clamp01(t);
                player_script.transform.position = Vector3.Lerp(car_start_pos, car_end_pos, t);
                // Camera height goes from 3 times cam.height at t=0 to 1 times at t=1; for example
                // t=0.5 gives 2 times.
                cam.transform.position = starter_item.transform.position
                    - player_script.transform.forward * cam.distance * cam_distance
                    + Vector3.up * cam.height * (3f - t * 2f);
                cam.transform.LookAt(player_script.transform.position
                    + Vector3.up * cam.height * Mathf.Lerp(0f, cam.target_height_ratio, t));
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    RaycastHit hit;
                    Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);

                    // Only the first collider hit within 30 units counts, and it must be on the
                    // pin object itself, not on a child.
                    if (Physics.Raycast(r, out hit, 30f))
                    {
                        if ((hit.collider.gameObject) == starter_item)
                        {
                            tutorial.SetActive(false);
                            anim.Play("StarterPin");
                            started = true;
                            race_logic.StartMinigameDone();
                            cam.AccelerationFOV(120f, 1f);
                        }
                    }
                }
            }
        }
        else
        {
            // Animation progress moves the distance multiplier from cam_distance to 1; for example
            // cam_distance 2 at half progress gives 1.5.
            cam.transform.position = player_script.transform.position
                - player_script.transform.forward * cam.distance * Mathf.Lerp(cam_distance, 1f,
                    anim.GetCurrentAnimatorStateInfo(0).normalizedTime) + Vector3.up * cam.height;
            cam.transform.LookAt(player_script.transform.position + Vector3.up * cam.height * cam.target_height_ratio);

            // This phase ends when the pin's animation state reaches its end, normalizedTime of 1.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                starter_item.SetActive(false);
                this.enabled = false;
                cam.enabled = true;
            }
        }
    }

    public void Reset()
    {
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

        starter_item.SetActive(true);
        starter_item.transform.position = player_script.transform.position;

        // Unlike Start, the pin gets only the 180-degree yaw and no 10-degree tilt, and the camera
        // below sits at 1 times cam.height instead of 3.
        Quaternion inclination = Quaternion.Euler(0f, 180f, 0f);
        starter_item.transform.rotation = player_script.transform.rotation * inclination;
        SetItemColor((player_data.playing_multiplayer && !player_data.multiplayer_first_player_turn) ? save.car_selected_player2 : save.car_selected);

        cam.transform.position = starter_item.transform.position
            - player_script.transform.forward * cam.distance * cam_distance
            + Vector3.up * cam.height;
        cam.transform.LookAt(starter_item.transform.position
            + Vector3.up * cam.height * cam.target_height_ratio);

        cam.enabled = false;
        starter_item.SetActive(true);
        anim = starter_item.GetComponent<Animator>();
        started = false;
        dragging = false;
        dragging_phase = true;
        // t is cleared here, so the car starts the drag phase 5 units ahead.
        t = 0f;

        tutorial.SetActive(true);
        tutorial.GetComponent<Animator>().Play("drag_down");
    }

    /// <summary>
    /// Hides the hint and frames the pin from behind at cam_distance times the normal distance.
    /// </summary>
    public void SetInitialCameraPosition()
    {
        tutorial.SetActive(false);
        cam.transform.position = starter_item.transform.position
            - player_script.transform.forward * cam.distance * cam_distance
            + Vector3.up * cam.height;
        cam.transform.LookAt(starter_item.transform.position
            + Vector3.up * cam.height * cam.target_height_ratio);
    }
}

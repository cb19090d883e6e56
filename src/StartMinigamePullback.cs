/*
 * Pull-back start minigame: the player drags down to pull the car backward along a strip, and a
 * release at 95% or more launches it forward at its max_speed. Start and Reset record the car's
 * position and a point max_pull_distance_car behind it, and t from 0 to 1 maps the car between
 * them. In Update, t decays while no finger is down, follows the drag while held, and on release
 * either launches the car or shows the hint again. After that, every frame pins the car by lerp,
 * stretches and scrolls the strip between start and car, and moves the camera with t. Nothing runs
 * while UIController reports the game as paused.
 */
using UnityEngine;

public class StartMinigamePullback : MonoBehaviour
{
    private RaceLogic race_logic;
    private CameraFollow cam;
    private CarRun player_script;
    private UIController ui_controller;

    [HideInInspector]
    public GameObject starter_strip;
    /// <summary>
    /// World distance behind the start where the car sits at full pull, t=1.
    /// </summary>
    public float max_pull_distance_car;
    /// <summary>
    /// Downward drag in screen pixels that counts as full pull.
    /// </summary>
    public float screen_drag_distance;

    private Vector3 car_start_pos;
    private Vector3 car_end_pos;

    private Vector3 drag_start_pos;
    private bool dragging;
    private float t;

    /// <summary>
    /// Renderer.material returns this renderer's own material instance, so the tiling and offset
    /// changes below affect only this strip.
    /// </summary>
    private Material strip_mat;

    private GameObject tutorial;

    private void Awake()
    {
        race_logic = GetComponent<RaceLogic>();
        cam = FindObjectOfType<CameraFollow>();
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

        starter_strip = GameObject.Find("Starter_pullback");
        tutorial = GameObject.Find("Tutorial_touch");
        ui_controller = FindObjectOfType<UIController>();
    }

    void Start()
    {
        tutorial.SetActive(true);

        dragging = false;
        t = 0f;

        player_script.GetComponent<Rigidbody>().Sleep();
        car_start_pos = player_script.transform.position;
        // The end point lies straight back along the car's forward at the moment Start runs.
        car_end_pos = car_start_pos - player_script.transform.forward * max_pull_distance_car;
        starter_strip.SetActive(true);
        starter_strip.transform.position = car_start_pos;

        starter_strip.transform.rotation = Quaternion.Euler(player_script.transform.rotation.eulerAngles.x,
            180f + player_script.transform.rotation.eulerAngles.y,
            player_script.transform.rotation.eulerAngles.z);

        strip_mat = starter_strip.GetComponent<MeshRenderer>().material;

        tutorial.GetComponent<Animator>().Play("drag_down");
    }

    // Update is called once per frame
    void Update()
    {
        // While paused, t does not decay and the car, strip and camera stay where they are.
        if (ui_controller.IsGamePaused())
            return;

        if (!dragging)
        {
            if (Input.GetMouseButtonDown(0))
            {
                dragging = true;
                drag_start_pos = Input.mousePosition;
                tutorial.SetActive(false);
            }
            // After a short release, t falls by 1 per second, so for example a car let go at 0.6
            // slides back to the start in 0.6 s.
            t -= Time.deltaTime;
        }
        else
        {
            if (Input.GetMouseButton(0))
            {
                // Screen y grows upward, so a downward drag is positive; the clamp maps upward
                // drags to 0 and overshoots to 1. For example, with 300 pixels for full pull, a
                // 150-pixel drag gives t=0.5.
                float drag_distance = drag_start_pos.y - Input.mousePosition.y;
                drag_distance = Mathf.Clamp(drag_distance, 0f, screen_drag_distance);
                t = drag_distance / screen_drag_distance;
            }
            else
            {
                // A release at 0.95 or more counts as full, which allows for falling slightly
                // short of the full drag.
                if (t >= 0.95f)
                {
                    race_logic.StartMinigameDone();
                    player_script.GetComponent<Rigidbody>().WakeUp();
                    player_script.GetComponent<Rigidbody>().velocity = player_script.transform.forward * player_script.max_speed;
                    starter_strip.SetActive(false);
                    this.enabled = false;
                    cam.AccelerationFOV(120f, 1f);
                    // Returning here skips the pinning below, which would otherwise zero the
                    // launch velocity on the same frame.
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
        // Zeroing velocities every frame stops physics from moving the car away from the lerped
        // position.
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        t = Mathf.Clamp01(t);
        player_script.transform.position = Vector3.Lerp(car_start_pos, car_end_pos, t);

        starter_strip.transform.position = Vector3.Lerp(car_start_pos, player_script.transform.position, 0.5f);
        Vector3 strip_scale = starter_strip.transform.localScale;
        // Length scale is a tenth of the pull distance and tiling is ten times that, so the tile
        // count equals the distance in world units; 4 units gives scale 0.4 and 4 tiles.
        strip_scale.z = Vector3.Distance(car_start_pos, player_script.transform.position) * 0.1f;
        starter_strip.transform.localScale = strip_scale;
        Vector2 tex_scale = strip_mat.mainTextureScale;
        tex_scale.y = strip_scale.z * 10f;
        strip_mat.mainTextureScale = tex_scale;
        Vector2 tex_offset = strip_mat.mainTextureOffset;
        // The stripe pattern scrolls by 3 per second whether or not the car moves.
        tex_offset.y -= Time.deltaTime * 3f;
        strip_mat.mainTextureOffset = tex_offset;

        // The camera's base point reaches car_end_pos when t is 0.5, halfway through the pull.
        float car_ratio = Mathf.Clamp01(t * 2f);
        float height_ratio = 1f;
        // The height multiplier goes from 1 to a peak of 3 at t=0.5 and back to 1 at t=1, as 1+4t
        // and then 5-4t.
        if (t < 0.5f)
            height_ratio += t * 4f;
        else
            height_ratio += 4f - t * 4f;
        cam.transform.position = Vector3.Lerp(car_start_pos, car_end_pos, car_ratio)
            - player_script.transform.forward * cam.distance + Vector3.up * cam.height * height_ratio;
        cam.transform.LookAt(player_script.transform.position + Vector3.up * cam.height * Mathf.Lerp(0f, cam.target_height_ratio, car_ratio));
    }

    /// <summary>
    /// Repeats Start for a new race: the start and end points are read again from the player's car.
    /// </summary>
    public void Reset()
    {
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();
        dragging = false;
        t = 0f;

        player_script.GetComponent<Rigidbody>().Sleep();
        car_start_pos = player_script.transform.position;
        car_end_pos = car_start_pos - player_script.transform.forward * max_pull_distance_car;
        starter_strip.SetActive(true);
        starter_strip.transform.position = car_start_pos;

        starter_strip.transform.rotation = Quaternion.Euler(player_script.transform.rotation.eulerAngles.x,
            180f + player_script.transform.rotation.eulerAngles.y,
            player_script.transform.rotation.eulerAngles.z);

        tutorial.SetActive(true);
        tutorial.GetComponent<Animator>().Play("drag_down");
    }

    /// <summary>
    /// Lerp with factor 0 yields 0, so the camera looks at the car's pivot, matching Update's
    /// framing at t=0.
    /// </summary>
    public void SetInitialCameraPosition()
    {
        tutorial.SetActive(false);
        cam.transform.position = player_script.transform.position - player_script.transform.forward * cam.distance
            + Vector3.up * cam.height;
        cam.transform.LookAt(player_script.transform.position + Vector3.up * cam.height
            * Mathf.Lerp(0f, cam.target_height_ratio, 0f));
    }
}

/*
 * Runs a start-of-race minigame. The player swipes up to fly the plane child of the player's car
 * along a spline, then swipes down to close the car's top, and RaceLogic is then told the start is
 * done. Start (and Reset for later races) places the spline at the car facing backward, finds the
 * plane and top children by name, opens the top to -60 degrees and puts the plane at the spline's
 * first point. Update is a four-step state machine kept in minigame_step, and the shared tutorial
 * object shows "drag_up" or "drag_down" while it waits for a swipe.
 */
using UnityEngine;

public class StartMinigamePlane : MonoBehaviour
{
    private RaceLogic race_logic;
    private CameraFollow cam;
    private CarRun player_script;
    private GameObject plane;
    private GameObject car_top;
    private BezierSpline spline;
    /// <summary>
    /// State of Update: 0 waits for an upward swipe, 1 flies the plane, 2 waits for a downward
    /// swipe, 3 closes the top, after which the component disables itself.
    /// </summary>
    private int minigame_step;
    public Vector3 plane_resting_pos;
    private Quaternion plane_resting_rotation;
    /// <summary>
    /// Minimum vertical swipe, in Input.mousePosition pixels, that advances step 0 or step 2.
    /// </summary>
    public float screen_drag_distance = 200f;

    private Vector3 drag_start_pos;
    /// <summary>
    /// Shared progress value: spline parameter from 0 to 1 in step 1, then reset to 0 and reused as
    /// the top-closing lerp factor in step 3.
    /// </summary>
    private float t;

    private GameObject tutorial;

    private PlayerData player_data;
    
    private void Awake()
    {
        race_logic = GetComponent<RaceLogic>();
        cam = FindObjectOfType<CameraFollow>();
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

        spline = GameObject.Find("Starter_plane_spline").GetComponent<BezierSpline>();
        tutorial = GameObject.Find("Tutorial_touch");

        // Vector3.zero marks "not captured yet"; Start overwrites it only while it is still zero,
        // so a value set from outside Awake survives. Reset reads it from the new player's plane.
        plane_resting_pos = Vector3.zero;
    }

    // Start is called before the first frame update
    void Start()
    {
        tutorial.SetActive(true);

        player_script.GetComponent<Rigidbody>().Sleep();
        spline.transform.position = player_script.transform.position;

        // Keeps the car's pitch and roll but turns the yaw by 180 degrees, so the spline points
        // backward relative to the car.
        spline.transform.rotation = Quaternion.Euler(player_script.transform.rotation.eulerAngles.x,
            180f + player_script.transform.rotation.eulerAngles.y,
            player_script.transform.rotation.eulerAngles.z);

        // The search includes the car root itself; if several objects match, the last one in
        // traversal order wins, and a name containing both words is taken as the plane.
        Transform[] children = player_script.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child_transform in children)
        {
            GameObject child = child_transform.gameObject;
            if (child.name.Contains("aereo"))
            {
                plane = child;
            }
            else if (child.name.Contains("auto"))
            {
                car_top = child;
            }
        }

        if (plane_resting_pos == Vector3.zero)
        {
            plane_resting_pos = plane.transform.position;
            // The rotation is captured with the position so that step 1 can restore the whole pose
            // when the flight ends.
            plane_resting_rotation = plane.transform.rotation;
        }
        car_top.transform.localRotation = Quaternion.Euler(-60f, 0f, 0f);

        plane.transform.position = spline.GetPoint(0f);
        // Aims the plane at a point behind it along the tangent, so its forward runs against the
        // spline direction, and the camera at position plus forward times distance trails the
        // direction of travel.
        plane.transform.LookAt(plane.transform.position - spline.GetDirection(0f).normalized);

        cam.transform.position = plane.transform.position + plane.transform.forward * cam.distance + Vector3.up * cam.height;
        cam.transform.LookAt(plane.transform.position + Vector3.up * cam.height * cam.target_height_ratio);

        minigame_step = 0;
        t = 0f;
        tutorial.GetComponent<Animator>().Play("drag_up");
    }

    // Update is called once per frame
    void Update()
    {
        if (minigame_step == 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Only the press and release positions are compared, and only on y; for example a
                // press at y=300 and release at y=520 gives 220, which passes the default 200.
                drag_start_pos = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0))
            {
                float drag_distance = Input.mousePosition.y - drag_start_pos.y;

                if (drag_distance >= screen_drag_distance)
                {
                    minigame_step++;
                    tutorial.SetActive(false);
                }
            }
        }
        else if (minigame_step == 1)
        {
            if (t < 1f)
            {
                plane.transform.position = spline.GetPoint(t);
                plane.transform.LookAt(plane.transform.position - spline.GetDirection(t).normalized);
                // At 0.5 per second the flight along the spline lasts about two seconds.
                t += Time.deltaTime * 0.5f;

                // On the frame t reaches 1 the plane jumps back to its captured resting pose
                // instead of stopping at the spline's end; the return skips the camera update
                // below because the camera was just placed.
                if (t >= 1f)
                {
                    plane.transform.position = plane_resting_pos;
                    plane.transform.rotation = plane_resting_rotation;
                    cam.transform.position = plane.transform.position + plane.transform.forward * cam.distance + Vector3.up * cam.height;
                    cam.transform.LookAt(plane.transform.position + Vector3.up * cam.height * cam.target_height_ratio);

                    minigame_step++;
                    tutorial.SetActive(true);
                    tutorial.GetComponent<Animator>().Play("drag_down");
                    return;
                }

                cam.transform.position = plane.transform.position + plane.transform.forward * cam.distance + Vector3.up * cam.height;
                cam.transform.LookAt(plane.transform.position + Vector3.up * cam.height * cam.target_height_ratio);
            }
        }
        else if (minigame_step == 2)
        {
            if (Input.GetMouseButtonDown(0))
            {
                drag_start_pos = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0))
            {
                float drag_distance = Input.mousePosition.y - drag_start_pos.y;

                // Downward swipes give negative values; for example a press at y=600 and release
                // at y=380 gives -220, which is at or below -200.
                if (drag_distance <= -screen_drag_distance)
                {
                    minigame_step++;
                    // t restarts at 0 so that step 3 begins from the fully open -60 degrees.
                    t = 0f;
                    tutorial.SetActive(false);
                }
            }
        }
        else if (minigame_step == 3)
        {
            // For example t=0.5 gives -30 degrees, half closed.
            car_top.transform.localRotation = Quaternion.Euler(Mathf.Lerp(-60f, 0f, t), 0f, 0f);
            t += Time.deltaTime;

            if (t >= 1f)
            {
                // Snaps to exactly closed, since the last lerp frame used a t below 1.
                car_top.transform.localRotation = Quaternion.identity;
                race_logic.StartMinigameDone();
                // Disabling stops Update, so the state machine stays finished until Reset sets it
                // up again.
                this.enabled = false;
                cam.AccelerationFOV(120f, 1f);
            }
        }
    }

    /// <summary>
    /// Repeats Start for a new race and re-finds the player, since the Player object may have been
    /// replaced. car_top is set open at -60 degrees, however open it was before.
    /// </summary>
    public void Reset()
    {
        player_script = GameObject.FindGameObjectWithTag("Player").GetComponent<CarRun>();

        player_script.GetComponent<Rigidbody>().Sleep();
        spline.transform.position = player_script.transform.position;

        spline.transform.rotation = Quaternion.Euler(player_script.transform.rotation.eulerAngles.x,
            180f + player_script.transform.rotation.eulerAngles.y,
            player_script.transform.rotation.eulerAngles.z);

        Transform[] children = player_script.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child_transform in children)
        {
            GameObject child = child_transform.gameObject;
            if (child.name.Contains("aereo"))
            {
                plane = child;
            }
            else if (child.name.Contains("auto"))
            {
                car_top = child;
            }
        }

        // Unlike Start, this always recaptures the resting pose, because the plane found here may
        // belong to a new player object.
        plane_resting_pos = plane.transform.position;
        plane_resting_rotation = plane.transform.rotation;
        car_top.transform.localRotation = Quaternion.Euler(-60f, 0f, 0f);

        plane.transform.position = spline.GetPoint(0f);
        plane.transform.LookAt(plane.transform.position - spline.GetDirection(0f).normalized);

        cam.transform.position = plane.transform.position + plane.transform.forward * cam.distance + Vector3.up * cam.height;
        cam.transform.LookAt(plane.transform.position + Vector3.up * cam.height * cam.target_height_ratio);

        minigame_step = 0;
        t = 0f;
        tutorial.SetActive(true);
        tutorial.GetComponent<Animator>().Play("drag_up");
    }

    /// <summary>
    /// Hides the hint and frames the camera behind and above the car itself, looking at a point
    /// above it, instead of following the plane.
    /// </summary>
    public void SetInitialCameraPosition()
    {
        tutorial.SetActive(false);
        cam.transform.position = player_script.transform.position - player_script.transform.forward * cam.distance
            + Vector3.up * cam.height;
        cam.transform.LookAt(player_script.transform.position + Vector3.up * cam.height * cam.target_height_ratio);
    }
}

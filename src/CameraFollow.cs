/*
 * Chase camera for the player car, run in FixedUpdate and paused while the start minigame is
 * active. Distance and look-at ratio ease toward targets set through SetNewDistance,
 * SetTargetHeightRatio or SetHeight, while yaw and height ease toward the car separately. An
 * active boost adds extra distance read from a curve. AccelerationFOV starts a timed field-of-view
 * swing that then eases back to the field of view read on wake.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public float distance = 6f;
    public float height = 8f;
    public float target_height_ratio = 0.6f;
    public float height_damping = 2f;
    public float rotation_damping = 3f;

    private RaceLogic race_logic;
    private CarRun player;
    private SplineTrack track;

    public AnimationCurve turbo_distance_curve;
    public float turbo_additional_distance;
    private float new_distance;
    private float new_target_height_ratio;
    private float max_turbo_time;

    private Timer fovTimer = new Timer();

    private float FOV;
    private float fromFOV;
    private float toFOV;
    private Camera _camera;

    private void Awake()
    {
        race_logic = FindObjectOfType<RaceLogic>();
        track = FindObjectOfType<SplineTrack>();
        player = GameObject.FindGameObjectWithTag("Player")
            .GetComponent<CarRun>();

        // Every boost is scaled by the duration of the first SpeedBoostPad found.
        max_turbo_time = FindObjectOfType<SpeedBoostPad>().boost_duration;

        _camera = GetComponent<Camera>();
        FOV = _camera.fieldOfView;
    }

    void Start()
    {
        transform.LookAt(player.transform.position);
        new_distance = distance;
        new_target_height_ratio = target_height_ratio;
    }

    public void SetNewDistance(float dist) { new_distance = dist; }

    public void SetTargetHeightRatio(float target_height_ratio) { new_target_height_ratio = target_height_ratio; }

    public void FinishLerpingNow()
    {
        distance = new_distance;
        target_height_ratio = new_target_height_ratio;
    }

    /// <summary>
    /// The lerp starts from the field of view read on wake rather than from the current value.
    /// </summary>
    public void AccelerationFOV(float target_FOV = 120.0f, float duration = 1.0f) {
        fromFOV = FOV;
        toFOV = target_FOV;
        fovTimer.Start(duration);
    }

    private void FixedUpdate()
    {
        if(race_logic.start_minigame_active ||  !player || !track)
            return;

        float additional_distance = 0;

        // Update FOV
        if(fovTimer.running) {
            bool stopped = fovTimer.Update();
            _camera.fieldOfView = Mathf.Lerp(fromFOV, toFOV, fovTimer.progress);
            // When the swing ends away from the wake value, a 3-second return swing starts; after
            // that return toFOV equals FOV, so no further swing is queued.
            if (stopped && toFOV != FOV) {
                fromFOV = _camera.fieldOfView;
                toFOV = FOV;
                fovTimer.Start(3f);
            }
        }
        else if (player.speed_boost_timer > 0) // If player speed boost active - Increase distance
        {
            // The elapsed share of the boost drives the curve: with a 2-second boost and 1.5
            // seconds left, the curve is read at 0.25. The extra distance stays zero while a
            // field-of-view swing is running.
            additional_distance = turbo_distance_curve.Evaluate((max_turbo_time - player.speed_boost_timer) / max_turbo_time) * turbo_additional_distance;
        }

        // Update distance
        distance = Mathf.Lerp(distance, new_distance, rotation_damping * Time.deltaTime);
        target_height_ratio = Mathf.Lerp(target_height_ratio, new_target_height_ratio, rotation_damping * Time.deltaTime);

        Transform player_transform = player.transform;

        // calculate rotation
        var rotation_y = player_transform.eulerAngles.y;
        var height_result = player_transform.position.y + height;

        // Get current camera rotation
        var current_rotation_y = transform.eulerAngles.y;
        var current_height = transform.position.y;

        // LerpAngle takes the short way round, so easing from 350 to 10 degrees passes through 0.
        // Inside FixedUpdate, Time.deltaTime returns the fixed step.
        current_rotation_y = Mathf.LerpAngle(current_rotation_y, rotation_y, rotation_damping * Time.deltaTime);
        current_height = Mathf.Lerp(current_height, height_result, height_damping * Time.deltaTime);

        // calculate position
        Quaternion current_rotation = Quaternion.Euler(0, current_rotation_y, 0);
        Vector3 position = player_transform.position;
        position -= current_rotation * Vector3.forward * (distance + additional_distance);
        position.y = current_height;

        // set position and rotation
        transform.position = position;  
        Vector3 target_pos = player_transform.position;
        // Aims at a point height * ratio above the car; the defaults of 8 and 0.6 give 4.8.
        transform.LookAt(target_pos + Vector3.up * height * target_height_ratio);
    }

    public void SetHeight(float new_height, bool keep_angle = true)
    {
        // Keeping the angle scales the distance target by the height change and jumps the current
        // ratio so the look-at point stays at the same height, then eases the ratio back toward
        // its previous value. Example: height 8 to 12 with ratio 0.6 makes distance 6 aim at 9 and
        // the ratio jump to 0.4, and 12 * 0.4 = 4.8 = 8 * 0.6.
        if(keep_angle) {
            FinishLerpingNow();
            float height_mult = new_height / height;
            float scaled_distance = distance * height_mult;
            SetNewDistance(scaled_distance);

            float same_aim_ratio = height * target_height_ratio / new_height;
            SetTargetHeightRatio(target_height_ratio);
            target_height_ratio = same_aim_ratio;
        }

        height = new_height;
    }

    public void Reset()
    {
        player = GameObject.FindGameObjectWithTag("Player")
            .GetComponent<CarRun>();

        transform.LookAt(player.transform.position);
        new_distance = distance;
        new_target_height_ratio = target_height_ratio;
    }

}

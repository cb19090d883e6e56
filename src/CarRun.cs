/*
 * Drives one car as a Rigidbody that follows a spline track, using three spline parameters
 * (previous, current and next point) kept one sampling step apart. Update counts down the boost,
 * steers toward a point on the track, shapes the engine sound and resets the car if it has stayed
 * still. FixedUpdate pushes the car forward, caps its speed and bends its velocity toward where it
 * faces. It also toggles the drift particles, moves the spline parameters on when the car passes
 * the current point, and resets the car if it flips or falls. While a stunt is active, physics is
 * bypassed and the transform is slid along the spline instead. Collision callbacks count contacts
 * with Track-tagged objects to decide whether the car is airborne, and Start disables the
 * component until other code enables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarRun : MonoBehaviour {

	#region Attributes

	/// <summary>
	/// Seconds the car may stay within 1.5 units of last_position before CheckIfCarNeedsReset calls
	/// ResetVehicle.
	/// </summary>
	private const float reset_timer_max_value = 2f;

	[HideInInspector] public Rigidbody _rigid_body;

	public bool use_accelerometer;
	public float assistence_factor = 0.35f;
	public float max_speed = 3.0f;
	public float acceleration = 1.0f;
	public float rotation_speed = 2.0f;
	public float max_dir_tolerance_angle = 45.0f;
	public float speed_boost_multiplier = 2.0f;
	public float wall_bounce_speed_retained = 0.5f;
	/// <summary>
	/// Share of the capped speed that is redirected along transform.forward on each grounded
	/// physics step. With speed 2 and factor 0.75, 0.5 keeps the old direction and 1.5 points where
	/// the car faces.
	/// </summary>
	public float dir_correction_factor = 0.75f;
	public bool air_control_active = true;
	public AnimationCurve steer_curve;

	/// <summary>
	/// Angle in degrees between facing and velocity above which the rear drift particles emit, and
	/// only while speed is at least 40% of max_speed; the front threshold below works the same way.
	/// </summary>
	public float rear_wheels_pfx_threshold = 20.0f;
	public float front_wheels_pfx_threshold = 35.0f;

	[HideInInspector] public int current_lap;
	[HideInInspector] public int stars_collected;
	[HideInInspector] public float horiz_aim;
	[HideInInspector]  public float h_input;

	private SplineTrack	track;
	private RaceLogic	race_logic;
	private ParticleSystem[] pfx_drift;
	private ParticleSystem[] pfx_boost;
	/// <summary>
	/// Set to 1 / sampling_points_num; the three t_point values always move by this step together,
	/// so they stay exactly one step apart.
	/// </summary>
	private float t_increment;
	private float t_point_prev;
	private float t_point_cur;
	private float t_point_next;

	/// <summary>
	/// Number of Track-tagged colliders currently touching the car; is_flying is true when it is
	/// zero.
	/// </summary>
	private int 	track_items_in_touch;
	private bool 	is_flying;

	[HideInInspector] public float speed_boost_timer;

	private bool is_stunting_on_spline;
	private float current_steer_position;
	/// <summary>
	/// Seconds left of automatic steering toward the aim point; while positive, player steering is
	/// ignored.
	/// </summary>
	private float correcting;
	private UIController gui_controller;
	private Ray ray;
	// Engine control
	private float engine_rpm_modifier;	
	private AudioSource boost_sfx; 	// SFX component
	private AudioSource engine_sfx; // SFX component
	// Reset control
	private Vector3 last_position;
	private float reset_timer;
	[HideInInspector] public int resets_required_this_race;
	[HideInInspector] public GameObject pfx_gogan_start;
	private AudioController		audio_controller;
	private PlayerData			player_data;
	#endregion

	#region Unity_stuff
	void Awake() {
		race_logic = FindObjectOfType<RaceLogic>();
		track = FindObjectOfType<SplineTrack>();

		// Initializing audio sources and effects
		AudioSource[] sfx_list = GetComponents<AudioSource>();
		foreach (AudioSource sfx in sfx_list) {
			if (sfx.clip.name.StartsWith("engine")) {
				engine_sfx = sfx;
			} else
			if (sfx.clip.name.StartsWith("boost")) {
				boost_sfx = sfx;
			}
		}
		audio_controller	= FindObjectOfType<AudioController>();
		player_data         = FindObjectOfType<PlayerData>();
    }
	
	
	// Use this for initialization
	void Start () {
		// Needs the track found in Awake. With 200 sampling points the step is 0.005 and the
		// previous point starts at -0.005.
		t_increment     = 1.0f / track.sampling_points_num;
		t_point_next    = t_increment;
		t_point_cur     = 0.0f;
		t_point_prev    = -t_increment;
		horiz_aim       = 0.5f;
		h_input         = 0.0f;
		current_lap     = 1;
		stars_collected = 0;

		Transform gogans = transform.GetChild(0).FindChild("GogansFx");
		pfx_gogan_start = gogans.gameObject;
		pfx_gogan_start.SetActive(false);

		// Get all particle systems so we can manipulate and disable them
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		int drift_count = 0;
		int boost_count = 0;
		// FixedUpdate indexes slots 0 to 3, so the hierarchy must hold four wheel drift systems
		// and no more than four boost systems in total.
		pfx_drift = new ParticleSystem[4]; // Hardcoded as 4 (total number of wheels)
		pfx_boost = new ParticleSystem[4];
		foreach (ParticleSystem ps in particles) {
			if (ps.name == "pfx_boost") {
				// GetComponentsInChildren includes ps itself, so the pfx_boost root is stored
				// along with its children.
				ParticleSystem[] boost_pfx_grp = ps.GetComponentsInChildren<ParticleSystem>();
				foreach (ParticleSystem pfx in boost_pfx_grp) {
					pfx_boost[boost_count++] = pfx;
					pfx.enableEmission = false;
				}
			} else
			if (ps.name.StartsWith("pfx_wheel_drift")) {
				pfx_drift[drift_count++] = ps;
				ps.enableEmission = false;
			}
		}

		track_items_in_touch        = 0;
		is_stunting_on_spline       = false;
		gui_controller              = FindObjectOfType<UIController>();
		// Update and FixedUpdate do not run until another script enables the component again.
		this.enabled                = false;
		
		engine_sfx.volume           = 0.0f;
		engine_rpm_modifier         = 1.0f;
		AudioManager.GetInstance().Play(engine_sfx);

		reset_timer         = reset_timer_max_value;
		last_position       = transform.position;
		ray                 = new Ray();
		_rigid_body         = GetComponent<Rigidbody>();
	}

	void OnCollisionEnter(Collision coll) {
		if (coll.gameObject.CompareTag("Track")) {
			track_items_in_touch++;
			// After the increment the count is positive, so this clears is_flying.
			is_flying = track_items_in_touch == 0;
		} else
		// Play collision sounds
		if (gameObject.CompareTag("Player")) {
			// The integer Range excludes its upper bound, so one of the sounds 0, 1 or 2 is
			// played.
			int sfx_nbr = Random.Range (0, 3);
			audio_controller.PlaySound((SoundsNames)sfx_nbr);
		}
	}
	
	void OnCollisionExit(Collision coll) {
		if (coll.gameObject.CompareTag("Track")) {
			track_items_in_touch--;
		}	
		// Recomputed on every exit, not only on Track exits.
		is_flying = track_items_in_touch == 0;
	}
	// Update is called once per frame
	void Update () {
		if (speed_boost_timer > 0.0f) {
			speed_boost_timer -= Time.deltaTime;
			ToggleBoostPfx(true);
		} else {
			ToggleBoostPfx(false);
		}
        // In the air, steering runs only when air_control_active is set.
        if (!is_flying || air_control_active) {
            UpdateSteering();
        }
		UpdateEngineSound();

		CheckIfCarNeedsReset();
	}
	
	void FixedUpdate() {
		if (!is_stunting_on_spline) {
			Rigidbody rb = _rigid_body;

			// Modifiers to the RPMs, so we can make the changes in speed smoother
			float rate_modifier = 1.0f - (engine_rpm_modifier * 0.35f);

			// Calculate speed this frame
			float new_speed     = acceleration * ((speed_boost_timer > 0.0f) ? speed_boost_multiplier : 1.0f) * rate_modifier;
			// Example: max_speed 3 with a boost of 2 and rate 0.825 caps speed at 4.95.
			float new_max_speed = max_speed * ((speed_boost_timer > 0.0f) ? speed_boost_multiplier : 1.0f) * rate_modifier;

			// Add force to the rigidbody           
			if (!is_flying) {
				rb.AddForce(transform.forward * new_speed * Time.deltaTime);

				// Change angular velocity to point the vehicle look at
				Vector3 new_angular_velocity = rb.angularVelocity;
				// Yaw spin is cleared so the car's heading changes only through the steering code
				// in Update.
				new_angular_velocity.y       = 0;
				rb.angularVelocity           = new_angular_velocity;

				rb.angularDrag = 0f;
			}

			// Check maximum speed
			// The cap uses the full 3D speed.
			float total_speed           = rb.velocity.magnitude;
			if (total_speed > new_max_speed) {
				total_speed = new_max_speed;
			}


	        if (!is_flying) {
	            // Keeps the capped magnitude but blends the direction toward transform.forward,
	            // which pulls drifts back in line with the facing.
	            rb.velocity = rb.velocity.normalized * (total_speed * (1f - dir_correction_factor)) +
	                           transform.forward.normalized * (total_speed * dir_correction_factor);
	        }
	        else {
	            rb.velocity = rb.velocity.normalized * total_speed;
	        }

			if (is_flying) {
				// Correction of car horizontal position
				Quaternion rest_rot = Quaternion.Euler(0f, this.transform.rotation.eulerAngles.y, 0f);
				// Levels pitch and roll while keeping yaw, moving three fixed-step fractions of
				// the way per step.
				this.transform.rotation = Quaternion.LerpUnclamped(this.transform.rotation, rest_rot, Time.fixedDeltaTime * 3f);
				for (int i = 0; i < pfx_drift.Length; i++) {
					pfx_drift[i].enableEmission = false;
				}
			} else {
                bool front_wheels = false, rear_wheels = false;
				// Enable pfx effects based on angle between current direction and new one
				float angle = Vector3.Angle(transform.forward, rb.velocity);
				// Turn on/off particle effects on the back wheels
                float pct = rb.velocity.magnitude / max_speed;
                front_wheels = !is_flying && angle >= front_wheels_pfx_threshold && pct >= 0.4f;
                rear_wheels = !is_flying && angle >= rear_wheels_pfx_threshold && pct >= 0.4f;

                // Green and red pfxs
                pfx_drift[0].enableEmission = rear_wheels; 
                pfx_drift[1].enableEmission = rear_wheels;
                // Blue and yellow pfxs
                pfx_drift[2].enableEmission = front_wheels;
                pfx_drift[3].enableEmission = front_wheels;

				for (int i = 0; i < pfx_drift.Length; i++) {
                    pfx_drift[i].startSize = pct;
				}
			}

			Vector3 pt_prev = track.GetTrackPoint(t_point_prev, 0.5f);
			Vector3 pt_cur = track.GetTrackPoint(t_point_cur, 0.5f);
			// The dot product is negative once the car lies on the far side of the current point
			// from the previous one. All three parameters then advance one step, at most once per
			// physics step.
			if (Vector3.Dot((pt_prev - pt_cur), (transform.position - pt_cur)) < 0.0f) {
				t_point_next += t_increment;
				t_point_cur  += t_increment;
				t_point_prev += t_increment;

				// Wraps all three together so their spacing holds. With a step of 0.005, current
				// goes from 1.0 to 0 and previous to -0.005, then the lap is counted.
				if (t_point_cur >= 1.0f) {
					t_point_next--;
					t_point_cur--;
					t_point_prev--;

					// Handle lap change
					LapComplete();
				}
			}

			// Reset position if player car is out of track
			if (!is_flying && transform.up.y < 0.5f
				|| is_flying && transform.up.y < 0f || transform.position.y < -1.0) {
				// && binds tighter than ||, so a reset happens when a grounded car tilts beyond 60
				// degrees, when an airborne car is upside down, or when it drops below y = -1.
				ResetVehicle();
			}
		} else {
			// During a stunt the parameters advance a tenth of a step per physics step, without
			// lap wrapping. The position moves 10% toward the track centre and the rotation turns
			// up to 360 degrees, which snaps it to the track frame.
			float move = t_increment * 0.1f;
			t_point_next += move;
			t_point_cur += move;
			t_point_prev += move;

			Vector3 new_position = track.GetTrackPoint(t_point_cur, 0.5f);
			transform.position = Vector3.Lerp(transform.position, new_position, 0.1f);
			Quaternion new_rotation = Quaternion.identity;
			Vector3 up_dir          = track.GetTrackUpDirection(t_point_cur, 0.5f);
			new_rotation.SetLookRotation(track.GetTrackDirection(t_point_cur, 0.5f), up_dir);
			transform.rotation = Quaternion.RotateTowards(transform.rotation, new_rotation, 360f);
		}
	}
    #endregion

    #region Private methods
	private void CheckIfCarNeedsReset() {
		// Calculate if this car hasn't moved for a while, if so, reset it
		if ((last_position - transform.position).magnitude >= 1.5f) {
			last_position = transform.position;
			reset_timer = reset_timer_max_value;
		} else {
			reset_timer -= Time.deltaTime;
			if (reset_timer < 0.0f) {
				reset_timer = reset_timer_max_value;
				ResetVehicle();
				last_position = transform.position;
			}
		}
	}

	private void UpdateSteering() {
		// Steering
		Vector3 aim_point    = track.GetTrackPoint(t_point_next, horiz_aim);
		Vector3 steer_rotation = aim_point - transform.position;
		// Only the horizontal direction to the aim point is kept, so the target is a pure yaw.
		steer_rotation.Set(steer_rotation.x, 0, steer_rotation.z);
		Quaternion target = Quaternion.identity;
		target.SetLookRotation(steer_rotation.normalized);

		float new_target_angle		= target.eulerAngles.y;
		Vector3 cur_angles 			= transform.rotation.eulerAngles;
		float new_angle 			= cur_angles.y;

		float ang_min_this_frame	= new_target_angle - max_dir_tolerance_angle;
		float ang_max_this_frame	= new_target_angle + max_dir_tolerance_angle;
		
		float add_angle = 0;
		// Shifts the tolerance window and both yaw angles so the window fits within 0 to 360. For
		// a target of 20 and tolerance 45, the minimum is -25, so 25 is added and the window
		// becomes 0 to 90. A current yaw of 350 then becomes 375 and wraps below to 15, inside the
		// window.
		if (ang_min_this_frame < 0) {
			add_angle = -ang_min_this_frame;
		}
		if (ang_max_this_frame > 360.0f) {
			add_angle = -(ang_max_this_frame - 360.0f);
		}
		ang_min_this_frame	+= add_angle;
		ang_max_this_frame	+= add_angle;
		new_angle			+= add_angle;
		new_target_angle	+= add_angle;

		// Have to turn the angle between 0 and 360 so this shit works fine
		if (new_angle < 0.0f) {
			new_angle += 360.0f;
		} else
		if (new_angle > 360.0f) {
			new_angle -= 360;
		}
		
		// Check that the player doesn't go out of track
		if (new_angle < ang_min_this_frame) {
			// Leaving the window starts 0.2 seconds of automatic correction.
			correcting = 0.2f;
		} else
		if (new_angle > ang_max_this_frame) {
			correcting = 0.2f;
		}

		if(correcting <= 0.0f) {
			if(h_input == 0) {
				current_steer_position = 0f;
			} else {
				// Reversing input or releasing it resets the steer position to 0, so turns always
				// build up from the centre.
				if((h_input > 0 && current_steer_position < 0) || (h_input < 0 && current_steer_position > 0)) {
					current_steer_position = 0;
				}
				
				current_steer_position += h_input * Time.deltaTime;
				current_steer_position = Mathf.Clamp(current_steer_position, -0.95f, 0.95f);

				// The curve is sampled on the magnitude and the sign is reapplied, so the curve
				// needs to cover only 0 to 0.95. The yaw then changes by curve value times
				// rotation_speed degrees per second.
				float curve_value = steer_curve.Evaluate(Mathf.Abs(current_steer_position));
				curve_value *= (current_steer_position > 0.0f) ? 1 : -1;

				float y_angle = cur_angles.y + (curve_value * rotation_speed) * Time.deltaTime;

				this.transform.rotation = Quaternion.Euler(cur_angles.x, y_angle, cur_angles.z);
			}
		} else {
	        // The countdown runs only on the ground, so an airborne car that started correcting
	        // keeps manual steering locked until it lands.
	        if (!is_flying) {
	            correcting -= Time.deltaTime;
	            Quaternion rot = Quaternion.identity;
	            rot.SetLookRotation(aim_point - transform.position);
	            transform.rotation = Quaternion.Lerp(transform.rotation,
	                                                 rot,
	                                                 Time.deltaTime);
			}
		}
    }
	
	void UpdateEngineSound() {
		float spd = _rigid_body.velocity.magnitude;
		// Near-zero speed or a finished race silences the engine without touching pitch.
		if(spd < 0.01f || gui_controller.race_is_finished) {
			engine_sfx.volume = 0;
		} else {
			engine_sfx.volume = 1;
			float steering = Mathf.Abs(current_steer_position);

			if (steering < 0.1f) {
				// Below 0.1 steering the modifier decays by 1 per second; otherwise it jumps up to
				// the steering value but never drops to it.
				engine_rpm_modifier = Mathf.MoveTowards(engine_rpm_modifier, 0.0f, Time.deltaTime);
			} else
			if (steering > engine_rpm_modifier) {
				engine_rpm_modifier = steering;
			}

			float engine_pitch_boost = 0f;
			if(speed_boost_timer > 0) {
				engine_pitch_boost += 0.15f;
			}

			// Example: at half of max_speed, with a modifier of 0.5 and a boost, the pitch is 1.1
			// - 0.15 + 0.15 = 1.1.
			engine_sfx.pitch = Mathf.Lerp(0.85f, 1.35f, spd / max_speed) - (engine_rpm_modifier * 0.3f) + engine_pitch_boost;
		}
	}

	void LapComplete() {
		current_lap++;
		// The lap counter is already incremented when RaceLogic is told.
		race_logic.CarFinishedLap(this);
	}
	#endregion

	#region Public methods
	public void StarCollected() {
		stars_collected++;
		// In single player the star goes to the UI; in multiplayer only a pickup sound plays.
		if (!player_data.playing_multiplayer) {
			gui_controller.AddStar();
		} else {
			audio_controller.PlaySound(SoundsNames.STAR_PICKUP_1, 3);
		}
	}

	private bool isAGoodRespawningPoint(Vector3 p, Vector3 dir) {
		int initial_layer = this.gameObject.layer;
		// The mask int.MaxValue covers layers 0 to 30 but not layer 31, so moving the car there
		// keeps the rays from hitting the car itself.
		this.gameObject.layer = 31;
		try {
			RaycastHit hit;
			bool ray1Hit = Physics.Raycast(new Ray(p, -Vector3.up), out hit, Mathf.Infinity, int.MaxValue, QueryTriggerInteraction.Ignore);
			RaycastHit hit2;
			bool ray2Hit = Physics.Raycast(new Ray(p + dir, -Vector3.up), out hit2, Mathf.Infinity, int.MaxValue, QueryTriggerInteraction.Ignore);
			RaycastHit hit3;
			bool ray3Hit = Physics.Raycast(new Ray(p - dir, -Vector3.up), out hit3, Mathf.Infinity, int.MaxValue, QueryTriggerInteraction.Ignore);

			float heightMin = 10000;  
			if (ray1Hit) {
				if (hit.point.y < heightMin) {
					heightMin = hit.point.y;
				}
			}
			if (ray2Hit) {
				if (hit2.point.y < heightMin) {
					heightMin = hit2.point.y;
				}
			}
			if (ray3Hit) {
				if (hit3.point.y < heightMin) {
					heightMin = hit3.point.y;
				}
			}

			float heightMax = -10000; 
			if (ray1Hit) {
				if (hit.point.y > heightMax) {
					heightMax = hit.point.y;
				}
			}
			if (ray2Hit) {
				if (hit2.point.y > heightMax) {
					heightMax = hit2.point.y;
				}
			}
			if (ray3Hit) {
				if (hit3.point.y > heightMax) {
					heightMax = hit3.point.y;
				}
			}

			if (!ray1Hit && !ray2Hit && !ray3Hit) {
				// throw null raises a NullReferenceException, which the catch below turns into
				// false after restoring the layer.
				throw null;
			}
			// Rejects the point when half the spread of hit heights exceeds 0.2. Heights 1.0 and
			// 1.3 give 0.15 and pass; 1.0 and 1.5 give 0.25 and fail.
			if ((Mathf.Abs(heightMax - heightMin) / 2f) > 0.2f) {
				throw null;
			}

			this.gameObject.layer = initial_layer;
			return true;
		} catch (System.Exception) {
			this.gameObject.layer = initial_layer;
			return false;
		}
	}

	void setRespawnPosition() {
		float horiz_pos = Random.Range(0.2f, 0.8f);
		Vector3 new_position   = track.GetTrackPoint(t_point_cur, horiz_pos) + Vector3.up;
		Vector3 nearest_middle = track.GetTrackPoint(t_point_next, horiz_pos) + Vector3.up;
		Vector3 direction		= (nearest_middle - new_position).normalized;

		int nth_try = 0;
		if (track != null && track.gameObject.GetComponent<Collider>() != null) {
			bool found_good_point = false;
			nth_try = 0;
			while (!found_good_point) {
				horiz_pos = Random.Range(0.2f, 0.8f);
				new_position   = track.GetTrackPoint(t_point_cur, horiz_pos) + Vector3.up;
				nearest_middle = track.GetTrackPoint(t_point_next, horiz_pos) + Vector3.up;
				direction		= (nearest_middle - new_position).normalized;
				found_good_point = isAGoodRespawningPoint(new_position, direction);
				if (found_good_point)
					break;
				
				nth_try++;
				if (nth_try > 5)
					break;

				// Move spline point forward
				t_point_next += t_increment;
				t_point_cur  += t_increment;
				t_point_prev += t_increment;
			}
		}
		
      	transform.position = new_position;
       	transform.LookAt(new_position + direction);
	}

	public void ResetVehicle() {
		float horiz_pos		= Random.Range(0.2f, 0.8f);
		// Places the car one step beyond the next point, one unit up, at a random lateral position
		// between 0.2 and 0.8. The spline parameters are not moved here, so the pass test in
		// FixedUpdate catches up afterwards.
		Vector3 new_position   = track.GetTrackPoint(t_point_next + t_increment, horiz_pos) + Vector3.up;
		Vector3 look_direction = track.GetTrackDirection(t_point_next + t_increment, horiz_pos);

		transform.position = new_position;
		transform.LookAt(new_position + look_direction);
		// Reset rigidbody info too
		Rigidbody rb       = _rigid_body;
		rb.velocity        = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		resets_required_this_race++;
	}

	public void BounceAgainstWall(bool bounced_left) {
		Vector3 bounce_point;
		if(bounced_left) {
			// Aims the car at a point 0.3 across when bouncing off the left wall and 0.7 across
			// otherwise.
			bounce_point = track.GetTrackPoint(t_point_next, 0.3f);
		} else {
			bounce_point = track.GetTrackPoint(t_point_next, 0.7f);
		}
		transform.LookAt(bounce_point);
		float new_speed  = _rigid_body.velocity.magnitude;
        new_speed *= wall_bounce_speed_retained;
        // The steer position ends at +1 for a left bounce and -1 otherwise. With correcting set,
        // manual steering waits 0.2 seconds of ground time.
        current_steer_position = -1f;
        if (bounced_left) {
            current_steer_position = 1f;
        }
		correcting          = 0.2f;
		// Example: at speed 4 with retention 0.5, the car leaves at 2 toward the bounce point,
		// including any height difference.
		_rigid_body.velocity = (bounce_point - transform.position).normalized * new_speed;
	}
    #endregion
    #region Public methods
    public void ToggleBoostPfx(bool active) {
        for (int i = 0; i < pfx_boost.Length; i++) {
			pfx_boost[i].enableEmission = active;
        }
    }

    public void ActivateSpeedBoost(float duration, bool silent = true) {
        // Update counts this down each frame; boost sound plays only when silent is false and the
        // race is still running.
        speed_boost_timer = duration;
        if (!silent && !gui_controller.race_is_finished) {
			AudioManager.GetInstance().Play(boost_sfx);
        }
    }

	public void ActivateStunt(bool is_stunting) {
		is_stunting_on_spline = is_stunting;
		Rigidbody rb = _rigid_body;
		if (is_stunting) {
			// Gravity off and zero velocity leave FixedUpdate's stunt branch alone to move the
			// transform.
			rb.useGravity = false;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		} else {
			rb.useGravity = true;
			// On leaving the stunt the car is launched at 0.9 max_speed along the track plus 0.1
			// max_speed upward.
			rb.velocity = track.GetTrackDirection(t_point_cur, 0.5f) * max_speed * 0.9f +
				track.GetTrackUpDirection(t_point_cur, 0.5f) * max_speed * 0.1f;
		}
	}

    public bool IsRacerInFrontOf(CarRun opponent) {
        if (current_lap == opponent.current_lap) {
            // Exact float equality is used because all cars advance t by the same increment from
            // 0. The tiebreak compares how far each car lies along the track direction.
            if (t_point_cur == opponent.t_point_cur) {
                // The direction is not renormalised after flattening, but it scales both dot
                // products equally, so the comparison is unchanged.
                Vector3 dir_vector = track.GetTrackDirection(t_point_next, 0.5f);
                dir_vector.y       = 0.0f;
                Vector3 pos_this2d     = transform.position;
                Vector3 pos_opponent2d = opponent.transform.position;
                pos_this2d.y           = 0.0f;
                pos_opponent2d.y       = 0.0f;
                float d_this     = Vector3.Dot(pos_this2d, dir_vector);
                float d_opponent = Vector3.Dot(pos_opponent2d, dir_vector);
                return (d_this > d_opponent);
            } else {
                return (t_point_cur > opponent.t_point_cur);
            }
        } else {
            return (current_lap > opponent.current_lap);
        }
    }

    public Vector3 GetNearestPointOnSplineTrack(float horiz_pos = 0.5f) {
        Vector3 next_pt  = track.GetTrackPoint(t_point_next, horiz_pos);
        Vector3 prev_pt  = track.GetTrackPoint(t_point_prev, horiz_pos);
        Vector3 line_vec = next_pt - prev_pt;
        Vector3 pnt_vec  = transform.position - prev_pt;
        // The projection is not clamped, so the result can lie beyond either end of the segment.
        Vector3 pnt_pos  = prev_pt + Vector3.Project(pnt_vec, line_vec);

        return pnt_pos;
    }

    public Vector3 GetNextPointOnSpline() {
        return track.GetTrackPoint(t_point_next, 0.5f);
    }

    public float GetCurrentTOnSpline() {
        return t_point_cur;
    }

	public float GetTIncrement() {
		return t_increment;
	}

    public bool IsCorrectingDirection() {
        return (correcting > 0f);
    }

    public float GetCorrectDirectionAngle() {
		Vector3 aim_point      = track.GetTrackPoint(t_point_next, horiz_aim);
		Quaternion target      = Quaternion.identity;
		target.SetLookRotation(aim_point - transform.position);
        // The raw difference of yaw angles is not wrapped: a target of 10 and a current yaw of 350
        // return -340.
        return target.eulerAngles.y - transform.rotation.eulerAngles.y;
    }

	public void OnDestroy ()
	{
		// Hands both audio sources back to the AudioManager.
		AudioManager.GetInstance().ReleaseSource(engine_sfx);
		AudioManager.GetInstance().ReleaseSource(boost_sfx);
	}
    #endregion
}

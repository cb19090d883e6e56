using UnityEngine;

// class used to record a single position and rotation
class FrameInfo
{
	public Vector3 position = new Vector3();
	public Quaternion rotation = new Quaternion();
}



public class GhostSystem : MonoBehaviour
{

	public bool isPlaying {
		get { return PLAYING; }
	}

	//how many frame per seconds record
	public int sample_per_second = 10;

	// how many maximum minutes of race
	public int max_minutes = 3;

	// time between two recorded frames
	float time_step;

	// array where frames are stored
	FrameInfo[] frames;

	// if the system is recording current position
	bool RECORDING;

	// if the sistema is playing a replay
	bool PLAYING;


	// the temporary variable used by the game object
	int	index_frame;

	int total_frame;

	float current_timer;

	FrameInfo current;
	FrameInfo next;
    



	// Use this for initialization
	void Start()
    {

	}

	public void Initialize()
    {

        time_step = 1f / sample_per_second;

		// The buffer is sized for the longest race: 10 samples × 60 × 3 minutes = 1800 frames.
		// Recording stops silently when it is full.
		frames = new FrameInfo[sample_per_second * 60 * max_minutes];
		for (int i = 0; i < frames.Length; i++) {
			frames [i] = new FrameInfo ();
		}
	}


	void FirstRecord()
    {

		index_frame = 0;
		total_frame = 0;
		current_timer = 0;

		FrameInfo fm = frames [index_frame];
		fm.position = transform.position;
		fm.rotation = transform.rotation;
		

		index_frame++;
		total_frame++;
	}

	void FirstPlay()
    {
		index_frame = 0;
		current_timer = 0;

		// Needs at least two recorded frames, or reading the next frame goes past the recorded
		// data.
		current = frames [index_frame];
		index_frame++;
		next = frames [index_frame];
	}

	void FixedUpdate()
    {
		// record the action and not exit from array bound
		if (RECORDING && index_frame < frames.Length) {
			current_timer += Time.fixedDeltaTime;
			// Leftover time is carried over instead of reset, so the sample rate stays on average
			// at sample_per_second regardless of the physics step.
			if (current_timer > time_step) {
				// reduce point
				current_timer -= time_step;

				FrameInfo fm = frames [index_frame];
				fm.position = transform.position;
				fm.rotation = transform.rotation;
				

				// move to next frame
				index_frame++;

				// save total frame for replay
				total_frame++;
			}
		}


		if (PLAYING && index_frame < total_frame) {
			current_timer += Time.fixedDeltaTime;
			if (current_timer > time_step) {
				// reduce point
				current_timer -= time_step;

				current = frames [index_frame];

				// move to next frame
				index_frame++;
				// On the last sample, next stays the same as current, so the ghost stays on the
				// final pose.
				if (index_frame < total_frame) {
					next = frames [index_frame];
				} 
			}
		}


		
	}

	void Update()
    {
		if (PLAYING && frames != null) {
			// The interpolation factor is the fraction of the sample interval that has passed.
			// With a 0.1 s step and 0.05 s elapsed, the ghost is halfway between the two frames.
			float perc = current_timer / time_step;
			transform.position = Vector3.Lerp (current.position, next.position, perc);
			transform.rotation = Quaternion.Lerp (current.rotation, next.rotation, perc);
		}
	}

	public void StartStopRecord()
    {
		// do not start if playing
		if (PLAYING)
			return;

		if (RECORDING) {
			RECORDING = false;
		} else {
			RECORDING = true;
			FirstRecord ();
		}
	}

	public void StartStopPlay()
    {
		// do not start if recording
		if (RECORDING)
			return;

		if (PLAYING) {
			PLAYING = false;
		} else {
			PLAYING = true;
			FirstPlay ();
		}
	}
}

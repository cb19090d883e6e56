using UnityEngine;

// A one-shot timer: Start sets it going, each Update advances it by Time.deltaTime.
public class Timer {

	float duration;
	float elapsed;

	public bool running { get; private set; }

	// 0 at the start, 1 when the time is up.
	public float progress {
		get { return duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f; }
	}

	public void Start(float duration)
	{
		this.duration = duration;
		elapsed = 0f;
		running = true;
	}

	// true only on the call where the time runs out.
	public bool Update()
	{
		if (!running)
			return false;

		elapsed += Time.deltaTime;
		if (elapsed < duration)
			return false;

		elapsed = duration;
		running = false;
		return true;
	}
}

/*
 * Spins each wheel with its parent car's speed and, on steering wheels, turns it by the car's
 * h_input.
 */
using UnityEngine;

public class WheelController : MonoBehaviour {
	
	public bool is_steering;
	public float rotation_speed;

	CarRun car;
	Rigidbody rb;

	float rot_angle;
	 
	void Awake() 
	{ 
	}
	// Use this for initialization
	void Start () {
		car = GetComponentInParent<CarRun>();
		rb = car.GetComponent<Rigidbody>();
		rot_angle = 0;
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		// rotazione ruota.
		rot_angle -= (rb.velocity.magnitude / car.max_speed) * rotation_speed * Time.deltaTime;

		// The rotation is rebuilt from identity every frame, so the spin angle accumulates but the
		// steering yaw of 15 degrees times h_input does not. At half max_speed with rotation_speed
		// 360, the wheel turns -180 degrees per second.
		transform.localRotation = Quaternion.identity;
		transform.Rotate(Vector3.right * rot_angle, Space.Self);
		
		// handling ruota.
		if (is_steering)
		{
			float rot_amt = 15f * car.h_input;
			transform.Rotate(Vector3.up * rot_amt, Space.World);
		}
	}
}

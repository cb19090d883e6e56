/*
 * Keeps a shadow object under the car: after each frame's movement, a ray cast straight down
 * places it on the ground it hits, raised by height_offset and turned to the car's yaw only.
 */
using UnityEngine;

//piccolo script per gestire le ombre

public class ShadowUnderCar : MonoBehaviour {

	CarRun car_script;
	BoxCollider car_collider;
	GameObject shadow;
	public float height_offset;

	private MeshRenderer mesh_renderer;
	private Ray ray;

	// Use this for initialization
	void Awake ()
	{
		car_script = GetComponent<CarRun>();
		car_collider = GetComponent<BoxCollider>();
		ray = new Ray();
		shadow = null;
	}
	
	// Use this for initialization
	void Start ()
	{
	}

	public void SetShadow(GameObject shd)
	{
		shadow = shd;
	}

	void LateUpdate ()
	{
		if (shadow == null)
			return;

		ray.origin = transform.position;
		ray.direction = Vector3.down;

		RaycastHit hit;
		// If the ray hits nothing within 30 units below the car, the shadow is hidden instead.
		if (Physics.Raycast(ray, out hit, 30))
		{
			shadow.SetActive(true);
			shadow.transform.position = hit.point + Vector3.up * height_offset;
			float rot = car_script.transform.eulerAngles.y;
			shadow.transform.rotation = Quaternion.Euler(0,rot,0);
		}
		else
		{
			shadow.SetActive(false);
		}
	}
}

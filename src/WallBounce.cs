/*
 * Passes any collision with a CarRun to that car's BounceAgainstWall, along with this wall's
 * left_wall flag.
 */
using UnityEngine;

public class WallBounce : MonoBehaviour {

	public bool left_wall;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnCollisionEnter(Collision coll)
	{
		CarRun car = coll.gameObject.GetComponent<CarRun>();
		if (car != null)
		{
			car.BounceAgainstWall(left_wall);
		}
	}
}

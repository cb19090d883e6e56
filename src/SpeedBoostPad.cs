/*
 * Gives any car tagged Player or Opponent that enters this trigger a speed boost lasting
 * boost_duration, 1.5 by default.
 */
using UnityEngine;

//classe che gestisce i pad di boost

public class SpeedBoostPad : MonoBehaviour {

	public float boost_duration = 1.5f;

	void Awake()
	{
	}

	void OnTriggerEnter(Collider coll)
	{
		GameObject other = coll.gameObject;

		
		if (other.CompareTag("Player") || other.CompareTag("Opponent"))
		{
			CarRun car = other.GetComponent<CarRun>();
			car.ActivateSpeedBoost(boost_duration,false);
		}
	}
}

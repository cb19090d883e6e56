using UnityEngine;

//semplice script per il ripristino della macchina quando tocca eventuali anomalie

public class ResetVehicleCollider : MonoBehaviour {

	/// <summary>
	/// Any collider with a CarRun, player or opponent, is reset when it enters this zone.
	/// </summary>
	void OnTriggerEnter (Collider coll)
	{
		CarRun car = coll.gameObject.GetComponent<CarRun> ();

		if (car != null)
		{
			car.ResetVehicle();
		}
	}
}

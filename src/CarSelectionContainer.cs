/*
 * Holds the name for one car in the garage row and switches every child MeshRenderer between the
 * garage's locked material and the material captured in Awake.
 */
using UnityEngine;

public class CarSelectionContainer : MonoBehaviour {

	public CarsNames this_car_name;

    Material original_car_material;

    CarSelection garage;
	

	void Awake ()
    {
        garage = GameObject.FindObjectOfType<CarSelection>();
        // Only the first child renderer's material is captured, and unlocking applies it to all
        // renderers.
        original_car_material = GetComponentInChildren<MeshRenderer>().material;
    }

    public void SetLock(bool locked)
    {
        var actual_material = locked ? garage.locked_car_material : original_car_material;
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for(int i=0; i<renderers.Length; ++i)
        {
            renderers[i].material = actual_material;
        }
    }

        
    public void UnlockCar()
    {
        SetLock(false);
    }
	
}

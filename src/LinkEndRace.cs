/*
 * Forwards two calls to the UIController on the object named "GUI". Each call does nothing if that
 * object or component was not found in Start.
 */
using UnityEngine;

public class LinkEndRace : MonoBehaviour {

    UIController ui_controller;

	// Use this for initialization
	void Start () 
    {
        GameObject gui_obj = GameObject.Find("GUI");
        if (gui_obj != null)
        {
            ui_controller = gui_obj.transform.GetComponent<UIController>();
        }
	}
	
	public void CallFinalTimer()
    {
        if (ui_controller != null)
            ui_controller.setFinalTimerMultiplayer();
    }

    public void CallStarsCounterStart()
    {
        if (ui_controller != null)
            ui_controller.StartBonusStarsTransfer();
    }
}

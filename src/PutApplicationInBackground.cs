using UnityEngine;

/// <summary>
/// Escape (Android back button) sends the app to the background instead of quitting.
/// </summary>
public class PutApplicationInBackground : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Fires on both press and release, so one tap calls moveTaskToBack twice.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Escape))
		{
			AndroidJavaObject obj = new AndroidJavaClass("com.unity3d.player.UnityPlayer"). GetStatic<AndroidJavaObject>("currentActivity");
			obj.Call<bool>("moveTaskToBack", true);
		}
	}
}

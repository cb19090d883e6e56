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
		// Fires on the press only, so one tap calls moveTaskToBack once.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject obj = player.GetStatic<AndroidJavaObject>("currentActivity"))
				obj.Call<bool>("moveTaskToBack", true);
		}
	}
}

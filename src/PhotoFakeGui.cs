/*
 * Shows the live camera feed on Photo_fake_preview with a cup for the last race result, and turns
 * on windshield_img when no front camera exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoFakeGui : MonoBehaviour {

	DeviceCamera device_camera;
	PlayerData player_data;
	RawImage photo_img;
	GameObject winner_img;
	GameObject loser_img;
	public GameObject windshield_img;

	void Awake () 
	{
		device_camera = FindObjectOfType<DeviceCamera>();
		player_data = FindObjectOfType<PlayerData>();
		
		winner_img = GameObject.Find("Photo_fake_cup_winner");
		loser_img = GameObject.Find("Photo_fake_cup_loser");
		
		GameObject photo_fake_preview = GameObject.Find("Photo_fake_preview");
		photo_img = photo_fake_preview.GetComponent<RawImage>();
	}

	public void Photo()
	{
		// Position 1 shows the winner cup, any higher position shows the loser cup, and 0 or below
		// hides both.
		winner_img.SetActive(player_data.last_position_reach == 1);
		loser_img.SetActive((player_data.last_position_reach > 1)); 
	}

	// Use this for initialization
	void Start () {

		// no device camera, show default image.
		if (device_camera.no_camera_available)
			windshield_img.SetActive(true);
	
		device_camera.SetTextureFake(ref photo_img);
	}
}

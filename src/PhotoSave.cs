using UnityEngine;
using UnityEngine.UI;

// The photo screen's picture (GUI_Photo): the live camera, or the photo restored after the game
// came back to the front.
public class PhotoSave : MonoBehaviour {

	public void OpenCamera()
	{
		DeviceCamera device_camera = FindObjectOfType<DeviceCamera>();
		device_camera._preview_image = GetComponent<RawImage>();
		device_camera.OpenCamera();
	}

	public void SetPhoto()
	{
		GetComponent<RawImage>().texture = FindObjectOfType<DeviceCamera>()._save_image;
	}
}

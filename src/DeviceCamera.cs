/*
 * Captures a photo from the device's front camera. The live WebCamTexture feeds one or two
 * RawImages, and SaveImage copies the frame in _render_texture into _save_image. The still is
 * written to a file in persistentDataPath when focus is lost and read back when focus returns.
 * _render_texture must be set before Awake, and OpenCamera and SetTextureFake need their images
 * assigned first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class DeviceCamera : MonoBehaviour {

	WebCamTexture _camera_texture;
	[HideInInspector]
	public Texture2D _save_image;
	[HideInInspector]
	public bool no_camera_available;
	
	[HideInInspector]
	public RawImage _preview_image;
	RawImage _for_compose_image;
	public RenderTexture _render_texture;
	
	[HideInInspector]
	public bool _image_saved;

	public byte[] byte_to_save {
		get { return _save_image.EncodeToJPG();}
	}
	
	public bool hasPhoto = false;

	// Use this for initialization
	void Awake () {
		WebCamDevice[] devices = WebCamTexture.devices;

		// find best device.
		string best_device = string.Empty;
		// The last front-facing device in the list wins. If there is none, no_camera_available is
		// set so callers can show a fallback.
		for (int i = 0; i < devices.Length; i++)
		{
			if (devices[i].isFrontFacing)
				best_device = devices[i].name;
		}

		// no good device.
		if (best_device == string.Empty)
			no_camera_available = true;
		else
			no_camera_available = false;

		_camera_texture = new WebCamTexture(best_device, 1280, 720, 30);
		_save_image = new Texture2D(_render_texture.width, _render_texture.height, TextureFormat.ARGB32, false);
		_image_saved = false;
	}

	void Update () 
	{
		// immagini orientate correttamente secondo l'orientamento dello schermo.
		if (_for_compose_image == null || _preview_image == null)
			return;
		
		Vector3 scale = _preview_image.transform.localScale;
		if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
			scale.y = scale.y > 0 ? scale.y : -scale.y;
			scale.x = scale.x > 0 ? scale.x : -scale.x;
		} else {
			scale.y = scale.y > 0 ? -scale.y : scale.y;
			scale.x = scale.x > 0 ? -scale.x : scale.x;
		}
		_preview_image.transform.localScale = scale;
		_for_compose_image.transform.localScale = scale;
	}
	
	public void OpenCamera()
	{
		_camera_texture.Play();
		_preview_image.texture = _camera_texture;
	}
	
	public void StopCamera()
	{
		_camera_texture.Stop();
	}
	
	public void SetTextureFake(ref RawImage img)
	{
		_for_compose_image = img;
		img.texture = _camera_texture;
	}
	
	public void OpenCloseCamera()
	{
		_camera_texture.Play();
		_camera_texture.Stop();
	}
	
	public void SaveImage()
	{
		_camera_texture.Stop();

		// save texture
		RenderTexture previous_active = RenderTexture.active;
		// ReadPixels copies from the active render target, so _render_texture is made active for
		// the copy and the previous target is restored afterwards.
		RenderTexture.active = _render_texture;
		_save_image.ReadPixels(new Rect(0, 0, _render_texture.width, _render_texture.height), 0, 0);
		_save_image.Apply();

		// restore previous target.
		RenderTexture.active = previous_active;

		_preview_image.texture = _save_image;

		Vector3 scale = _preview_image.transform.localScale;
		// The still is forced to positive scale and the preview reference is dropped, so Update no
		// longer flips it.
		scale.y = scale.y > 0 ? scale.y : -scale.y;
		scale.x = scale.x > 0 ? scale.x : -scale.x;
		_preview_image.transform.localScale = scale;

		//pulisco
		_preview_image = null;
		_image_saved = true;
	}
	
	public void DeleteLocalPhoto()
	{
		// clean all photo.
		string loc_photo_name = Application.persistentDataPath + "/PHOTO.png";
		if (File.Exists(loc_photo_name))
			File.Delete(loc_photo_name);
	}
	
	public void SaveLocalPhoto()
	{
		if (_image_saved)
		{
			File.WriteAllBytes(Application.persistentDataPath + "/PHOTO.png", byte_to_save);
		}
	}
	
	public bool LoadLocalPhoto()
	{
		// already loaded.
		if (_image_saved)
			return true;
	
		// load local.
		string loc_path = Application.persistentDataPath + "/PHOTO.png";
		if (File.Exists(loc_path))
		{
			byte[] texture_byte = File.ReadAllBytes(loc_path);
			// LoadImage replaces the texture's contents and size with the decoded file.
			// _image_saved is set, so the loaded photo is written back when focus is next lost.
			_save_image.LoadImage(texture_byte);
			_image_saved = true;
			return true;
		}

		return false;
	}

	void OnApplicationFocus(bool focusStatus)
	{
		// On resume the file is read into _save_image and then deleted; the photo is written
		// again when focus is next lost.
		if (focusStatus) // ripreso.
		{
			// carica ultima foto in locale se c'è.
			hasPhoto = LoadLocalPhoto();
			if (hasPhoto)
				DeleteLocalPhoto(); // se c'è la cancello. 
		}
		else // chiusura del gioco.
		{
			SaveLocalPhoto();
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

// A button whose Image steps through images (sound, controls, language).
// On B_Language each image's name is a language code.
public class MultiImageButton : MonoBehaviour {

	public Sprite[] images;

	int current_idx;

	// shows the next image (after the last comes the first) and returns its name.
	public string SetNextImage()
	{
		SetNextImage(current_idx + 1);
		return images[current_idx].name;
	}

	public void SetNextImage(int idx)
	{
		current_idx = idx % images.Length;
		GetComponent<Image>().sprite = images[current_idx];
	}

	public int GetCurrentImageIdx()
	{
		return current_idx;
	}

	// shows the image of that name; without one the current image stays.
	public void SetImage(string name)
	{
		for (int i = 0; i < images.Length; i++)
		{
			if (images[i].name == name)
			{
				SetNextImage(i);
				return;
			}
		}
	}
}

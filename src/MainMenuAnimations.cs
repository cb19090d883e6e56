/*
 * Plays a random surprise animation on a random object from the list, and starts another whenever
 * that one stops.
 */
using UnityEngine;

public class MainMenuAnimations : MonoBehaviour 
{

    public GameObject[] objs_to_anim;
    Animation[] animations;

    int current_anim;

	// Use this for initialization
	void Awake () 
    {
        animations = new Animation[objs_to_anim.Length];
        for(int i=0; i<objs_to_anim.Length; ++i)
        {
            animations [i] = objs_to_anim [i].GetComponentInChildren<Animation> ();
        }
	}
	
	void Start()
	{
		StartRandomAnimation ();
	}
	
	// Update is called once per frame
	void Update () 
    {
		if (!animations [current_anim].isPlaying)
			StartRandomAnimation ();
	}

	void StartRandomAnimation ()
	{
		current_anim = Random.Range (0, objs_to_anim.Length);
		
		
		// Random.Range(0, 10) yields 0–9, so 6 in 10 picks play MainMenuSurprise1, and the rest
		// play MainMenuSurprise2–4.
		if (Random.Range (0, 10) <= 5) {
			
			animations [current_anim].Play ("MainMenuSurprise1");
			
		} else {
			animations [current_anim].Play ("MainMenuSurprise" + Random.Range (2, 5).ToString ());
		}
		
		
	}
}

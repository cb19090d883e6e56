/*
 * Shows a localized loading label and, after a short frame delay, loads PlayerData.level_to_load
 * asynchronously while a percentage text and a fill bar track progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class LoadScreen : MonoBehaviour {

    private PlayerData player_data;
	
	public Image bar_bkg;
	public Image bar;
	public Text loading_text;
	public Text loading_percentage;
	bool b_setText;
	int waitToStart;

	void Awake(){
        loading_text = GameObject.Find("Loading_text").GetComponent<Text>();
        loading_percentage = GameObject.Find("Loading_percentage").GetComponent<Text>();

        player_data = GameObject.FindObjectOfType<PlayerData>();
		waitToStart = 0;
    }

    void Start()
    {
       loading_text.text = " ";//erase dummy name of swedish font 

        loading_text.font = player_data.GetFont();

        
    }

	public void setText(){
		b_setText = true;
        loading_text.text = Localization.getText ("MKRace.Loading");
        loading_text.font = player_data.GetFont ();

	}

	void Update(){
		// The label text and font are reapplied every frame.
		setText ();

        // waitToStart counts frames. Past 30 the coroutine starts, and -1 stops the counting, so
        // the load starts only once.
        if(waitToStart>30){
            StartCoroutine(DisplayLoadingScreen(player_data.level_to_load));

            waitToStart=-1;
        }
		if(waitToStart>=0)	waitToStart++;

    }

	IEnumerator DisplayLoadingScreen(string level) {
		AsyncOperation async_op = Application.LoadLevelAsync(level); //loading level
		
		while(!async_op.isDone){

            // Progress 0.5 shows "50%" and fills half the bar.
            loading_percentage.text = Mathf.CeilToInt(async_op.progress * 100f).ToString() + "%";
			bar.fillAmount = (async_op.progress );
            
			yield return null;
			
		}
		
	}
}

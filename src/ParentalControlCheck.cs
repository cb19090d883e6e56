/*
 * Shows a parental gate that asks for one randomly chosen swipe direction before it opens the
 * login or the terms link. StartGesture picks the gesture, localizes the prompt, enables the
 * canvas and plays the enter animation. Update ignores input until that animation ends, records
 * where the press began and judges the swipe on release. A single release decides the result: a
 * correct swipe runs the stored action, and anything else closes the gate.
 */
using UnityEngine;
using UnityEngine.UI;

public enum PARENTAL_CONTROL_ACTION { LOGIN, TERMS_CONDITIONS }

public class ParentalControlCheck : MonoBehaviour {

    /// <summary>
    /// Swipe length in screen pixels that the main-axis distance must exceed.
    /// </summary>
    public float minimum_distance = 150.0f;
    /// <summary>
    /// The off-axis distance must stay below this fraction of the main-axis distance, so a swipe
    /// may drift up to about 33 degrees off its axis.
    /// </summary>
    public float direction_factor_tolerance = 0.66f;

    Text text;
    Animation anim;
    Canvas gui;
    PlayerData player_data;

    PARENTAL_CONTROL_GESTURE required_gesture;
    PARENTAL_CONTROL_ACTION action_to_take;

    Vector3 initial_touch_pos;

	void Awake () 
    {
        text = GetComponentInChildren<Text>();
        anim = GetComponent<Animation>();
        gui = GetComponent<Canvas>();
        player_data = FindObjectOfType<PlayerData>();
	}
	
	void Start () 
    {
	
	}
	
	void Update () 
    {
        if (!gui.enabled) return;
        if (anim.isPlaying) return;

        if (required_gesture == PARENTAL_CONTROL_GESTURE.GESTURE_FAILED)
            gui.enabled = false;

        if (Input.GetMouseButtonDown(0))
        {
           initial_touch_pos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Distances are start minus end, and screen y grows upward, so an upward swipe gives a
            // negative y_dist and a leftward one a positive x_dist. For example, a press at
            // (100,100) released at (130,400) gives x_dist −30 and y_dist −300. Since 30 <
            // 300×0.66 = 198 and −300 < −150, SWIPE_UP passes.
            float x_dist = initial_touch_pos.x - Input.mousePosition.x;
            float y_dist = initial_touch_pos.y - Input.mousePosition.y;
            bool gesture_correct = false;

            if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_UP)
            {
                if (Mathf.Abs(x_dist) < Mathf.Abs(y_dist) * direction_factor_tolerance &&
                    y_dist < -minimum_distance)
                {
                    gesture_correct = true;
                }
            }
            else if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_DOWN)
            {
                if (Mathf.Abs(x_dist) < Mathf.Abs(y_dist) * direction_factor_tolerance &&
                    y_dist > minimum_distance)
                {
                    gesture_correct = true;
                }
            }
            else if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_LEFT)
            {
                if (Mathf.Abs(y_dist) < Mathf.Abs(x_dist) * direction_factor_tolerance &&
                    x_dist > minimum_distance)
                {
                    gesture_correct = true;
                }
            }
            else if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_RIGHT)
            {
                if (Mathf.Abs(y_dist) < Mathf.Abs(x_dist) * direction_factor_tolerance &&
                    x_dist < -minimum_distance)
                {
                    gesture_correct = true;
                }
            }

            if (gesture_correct)
            {
                GesturePerformedCorrectly();
            }
            else
            {
                GestureFailed();
            }
        }
	}

    public void StartGesture(PARENTAL_CONTROL_ACTION action)
    {
        // Random.Range with int arguments excludes the upper bound, so the pick is one of the
        // values below GESTURES_NUM.
        required_gesture = (PARENTAL_CONTROL_GESTURE)Random.Range(0, (int)PARENTAL_CONTROL_GESTURE.GESTURES_NUM);

        text.font = player_data.GetFont();

        if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_UP)
        {
            text.text = Localization.getText("MKChallenge.Parental_1");
        }
        else if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_DOWN)
        {
            text.text = Localization.getText("MKChallenge.Parental_2");
        }
        else if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_LEFT)
        {
            text.text = Localization.getText("MKChallenge.Parental_3");
        }
        else if (required_gesture == PARENTAL_CONTROL_GESTURE.SWIPE_RIGHT)
        {
            text.text = Localization.getText("MKChallenge.Parental_4");
        }

        gui.enabled = true;
        anim.Play("ParentalControlEnter");
        // The action is stored so the result handlers can run it once the swipe is judged.
        action_to_take = action;
    }

    public void GesturePerformedCorrectly()
    {
        // Disabling the canvas makes Update return early, so no more swipes are judged until
        // StartGesture runs again.
        gui.enabled = false;

        if (action_to_take == PARENTAL_CONTROL_ACTION.LOGIN)
        {
            MKServices2015.OpenLogin();
        }
        else if (action_to_take == PARENTAL_CONTROL_ACTION.TERMS_CONDITIONS)
        {
            Application.OpenURL(Localization.getText("EvviTra.terms_link"));
        }

        GoogleAnalytics.Client.SendEventHit("service", "parental control", "GesturePerformedCorrectly", -1); 
    }

    public void GestureFailed()
    {
        gui.enabled = false;

        anim.Play("ParentalControlExit");

        GoogleAnalytics.Client.SendEventHit("service", "parental control", "GestureFailed", -1); 

        if (action_to_take == PARENTAL_CONTROL_ACTION.LOGIN)
        {
            // For a login request the options button is turned back on here;
            // GesturePerformedCorrectly does not touch it.
            GameObject.Find("B_Options").GetComponent<Button>().enabled = true;
        }
    }
}

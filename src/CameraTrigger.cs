/*
 * Changes the chase camera's height when the player car enters this object's trigger collider,
 * unless the race is already finished.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour {

    private CameraFollow camera_script;
    private UIController ui_controller;

    public float height;

    private void Awake()
    {
        camera_script = FindObjectOfType<CameraFollow>();
        ui_controller = FindObjectOfType<UIController>();
    }

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

    void OnTriggerEnter(Collider coll)
    {
        // Заставляем камеру отъехать от игрока, когда не запущена рейла финиша
        if (coll.CompareTag("Player") && !ui_controller.race_is_finished)
        {
            // Calls SetHeight with the angle kept, so the distance and look-at ratio are rescaled
            // as well.
            camera_script.SetHeight(height);
        }
    }

}

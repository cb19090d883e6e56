/*
 * Turns its object every frame so its forward axis points at the camera that carries CameraFollow,
 * which is found once at start.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

    private Camera cam;

    void Start()
    {
        cam = FindObjectOfType<CameraFollow>().gameObject.GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update () {
        transform.LookAt(cam.transform);
    }
}

/*
 * Circles the camera around the player car after the finish. While the component is enabled, each
 * late frame advances an angle, places the camera on a ring of radius distance at height above the
 * car, and aims just below the car's pivot. Start and Reset both switch the component off, so it
 * only moves the camera once it has been enabled again.
 */
using UnityEngine;

public class CameraEndRace : MonoBehaviour
{    
    public float height = 9f;
    public float distance = 6f;
    public float rotation_speed = 75f; // град/сек

    public float target_height_correction = -1.0f; // Ïîïðàâêà âûñîòû öåëè (ìîæíî îòðèöàòåëüíîå)

    private CarRun player_script;
    private float current_angle;

    private void Awake()
    {
        player_script = GameObject.FindGameObjectWithTag("Player")
            .GetComponent<CarRun>();
    }

    void Start()
    {
        enabled = false; // âûêëþ÷àåì ñêðèïò ïî-óìîë÷àíèþ
        current_angle = 0f; // Íà÷èíàåì ñ óãëà 0
    }

    void LateUpdate()
    {
        Transform playerTransform = player_script.transform;

        // Îáíîâëÿåì óãîë âðàùåíèÿ
        current_angle += Time.deltaTime * rotation_speed;
        // Wrapping keeps the angle bounded; at 75 degrees per second, a full circle takes 4.8
        // seconds.
        if (current_angle > 360f) current_angle -= 360f;

        // Âû÷èñëÿåì êîîðäèíàòû êàìåðû ïî îêðóæíîñòè
        Vector3 offset = Quaternion.Euler(0, current_angle, 0) * Vector3.forward * distance;

        // Ïîçèöèÿ êàìåðû ñ ó÷¸òîì âûñîòû
        transform.position = playerTransform.position
                           + Vector3.up * height
                           + offset;

        // Êàìåðà ñìîòðèò âëåâî ïî âåðòèêàëè òàê æå, êàê êîðåêòèðóåì âðàùåíèå
        Vector3 targetPosition = playerTransform.position + Vector3.up * target_height_correction;

        transform.LookAt(targetPosition);
    }

    public void Reset()
    {
        player_script = GameObject.FindGameObjectWithTag("Player")
            .GetComponent<CarRun>();

        enabled = false; // âûêëþ÷àåì ñêðèïò ïî-óìîë÷àíèþ
        current_angle = 0f; // Íà÷èíàåì ñ óãëà 0
    }

}

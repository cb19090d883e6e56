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

    public float target_height_correction = -1.0f; // Поправка высоты цели (можно отрицательное)

    private CarRun player_script;
    private float current_angle;

    private void Awake()
    {
        player_script = GameObject.FindGameObjectWithTag("Player")
            .GetComponent<CarRun>();
    }

    void Start()
    {
        enabled = false; // выключаем скрипт по-умолчанию
        current_angle = 0f; // Начинаем с угла 0
    }

    void LateUpdate()
    {
        Transform playerTransform = player_script.transform;

        // Обновляем угол вращения
        current_angle += Time.deltaTime * rotation_speed;
        // Wrapping keeps the angle bounded; at 75 degrees per second, a full circle takes 4.8
        // seconds.
        if (current_angle > 360f) current_angle -= 360f;

        // Вычисляем координаты камеры по окружности
        Vector3 offset = Quaternion.Euler(0, current_angle, 0) * Vector3.forward * distance;

        // Позиция камеры с учётом высоты
        transform.position = playerTransform.position
                           + Vector3.up * height
                           + offset;

        // Камера смотрит влево по вертикали так же, как коректируем вращение
        Vector3 targetPosition = playerTransform.position + Vector3.up * target_height_correction;

        transform.LookAt(targetPosition);
    }

    public void Reset()
    {
        player_script = GameObject.FindGameObjectWithTag("Player")
            .GetComponent<CarRun>();

        enabled = false; // выключаем скрипт по-умолчанию
        current_angle = 0f; // Начинаем с угла 0
    }

}

/*
 * Shows the camera-permission popup on the main menu once. While the saved ask flag is set and the
 * menu canvas is enabled, Update opens the popup, which clears and saves the flag so later frames
 * and sessions skip it. Closing plays the exit animation and calls the device camera's
 * OpenCloseCamera.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraPermissionPopup : MonoBehaviour
{
    PlayerData player_data;

    Canvas menu_gui;
    DeviceCamera device_camera;
    Text text_up;
    Text text_down;

    /// <summary>
    /// Set true on open and false on close, and kept out of the Inspector.
    /// </summary>
    [HideInInspector]
    public bool is_popup_open;


    private void Awake()
    {
        player_data = FindObjectOfType<PlayerData>();
        // Cвхватаем гейм-объект
        menu_gui = GameObject.Find("GUI_MainMenu").GetComponent<Canvas>();
        text_up = GameObject.Find("camera_permission_text1").GetComponent<Text>();
        text_down = GameObject.Find("camera_permission_text2").GetComponent<Text>();
        device_camera = FindObjectOfType<DeviceCamera>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Устанавливаем скрытый класс в False
        is_popup_open = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Если наличие данной переменной = true и гейм-объект активный
        if (player_data.save.need_to_ask_camera_permission && menu_gui.enabled)
        {
            // Вызов метода
            OpenPermissionPopup();
        }
    }

    private void OpenPermissionPopup()
    {
        // Проигрываем анимацию
        menu_gui.GetComponent<Animator>().Play("GoToCameraPermission");
        // Clearing and saving the flag stops Update from reopening the popup on the next frame.
        player_data.save.need_to_ask_camera_permission = false;
        player_data.Save();

        // Устанавливаем скрытый класс в True
        is_popup_open = true;
        // Both texts take the localized strings and the player's current font each time the popup
        // opens.
        text_up.text = Localization.getText("MKRace.foto_permissions_baloon_1");
        text_up.font = player_data.GetFont();
        text_down.text = Localization.getText("MKRace.foto_permissions_baloon_2");
        text_down.font = player_data.GetFont();
    }
    public void ClosePermissionPopup()
    {
        // Проигрываем анимацию
        menu_gui.GetComponent<Animator>().Play("ExitCameraPermission");
        // Устанавливаем скрытый класс в False
        is_popup_open = false;
        device_camera.OpenCloseCamera();
    }
}

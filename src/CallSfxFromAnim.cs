/*
 * Lets animation events call a method that forwards a sound enum to the scene's AudioController,
 * which is looked up once on wake.
 */
using UnityEngine;

public class CallSfxFromAnim : MonoBehaviour
{
    private AudioController audio_controller;

    private void Awake()
    {
        audio_controller = FindObjectOfType<AudioController>();
    }

    // PlaySfx sound_enum for event on animations
    public void PlaySfx(SoundsNames sfx)
    {
        audio_controller.PlaySound(sfx);
    }

}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks every AudioSource started through Play in one shared, lazily created instance, so all of
/// them can be paused together and played again later. PauseAllSounds also prunes the list,
/// dropping null, destroyed or stopped entries before pausing the rest, and ReleaseSource stops
/// tracking a single source. ResumeAllSounds plays again only the sources that the last pause paused.
/// </summary>
public class AudioManager {
    private static AudioManager instance;

    private List<AudioSource> activeSounds;
    private List<AudioSource> pausedSounds;

    private AudioManager() {
        activeSounds = new List<AudioSource>();
        pausedSounds = new List<AudioSource>();
    }
    
    public static AudioManager GetInstance() {
        if (instance == null) {
            instance = new AudioManager();
        }
        return instance;
    }
    
    public void Play(AudioSource source) {
        source.Play();
        activeSounds.Add(source);
        pausedSounds.Remove(source);
    }
    
    public void PauseAllSounds() {
        pausedSounds.Clear();
        int size = activeSounds.Count;
        for (int i = 0; i < size; i++) {
            AudioSource src = activeSounds[i];
            if (src == null || !src.isPlaying) {
                activeSounds.Remove(src);
                // Removal shifts later entries down, so stepping i and size back re-checks this
                // slot; with five entries, removing index 2 re-checks index 2 with size 4.
                i--;
                size--;
                continue;
            }
            src.Pause();
            pausedSounds.Add(src);
        }
    }
    
    public void ResumeAllSounds() {
        foreach (AudioSource src in pausedSounds) {
            // A source destroyed during the pause is skipped; one listed twice plays once.
            if (src != null && !src.isPlaying) src.Play();
        }
        pausedSounds.Clear();
    }
    
    public void ReleaseSource(AudioSource source) {
        if (activeSounds.Contains(source)) {
            activeSounds.Remove(source);
        }
    }
}

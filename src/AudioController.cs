using UnityEngine;
using System.Collections.Generic;

// Music and sounds of the whole game, on the persistent boot object. Clips are indexed by
// MusicsNames and SoundsNames; "variants" picks at random among that many consecutive clips
// (PlaySound(STAR_PICKUP_1, 3) plays STAR_PICKUP_1, _2 or _3). Every source is started through
// AudioManager, so a pause pauses them all.
public class AudioController : MonoBehaviour {

	public AudioClip[] musics;
	public AudioClip[] sounds;

	AudioSource music_source;
	List<AudioSource> sound_sources = new List<AudioSource>();

	void Awake()
	{
		music_source = gameObject.AddComponent<AudioSource>();
		music_source.loop = true;
	}

	public void PlayMusic(MusicsNames music, int variants = 0)
	{
		AudioClip clip = musics[PickVariant((int)music, variants)];
		// the same music already playing goes on (e.g. back to the menu from the menu).
		if (music_source.clip == clip && music_source.isPlaying)
			return;

		music_source.clip = clip;
		StartSource(music_source);
	}

	public void PlaySound(SoundsNames sound, int variants = 0)
	{
		AudioSource source = GetFreeSoundSource();
		source.clip = sounds[PickVariant((int)sound, variants)];
		StartSource(source);
	}

	public void PlayRandomClickSfx()
	{
		PlaySound(SoundsNames.CLICK_1, 3);
	}

	// 0 or 1 variants: that clip; n: one of the n clips from idx on.
	int PickVariant(int idx, int variants)
	{
		if (variants > 1)
			idx += Random.Range(0, variants);
		return idx;
	}

	// a sound source that is neither playing nor paused (a paused one keeps its time), or a new
	// one, so that sounds can overlap and a pause gets back every sound it holds.
	AudioSource GetFreeSoundSource()
	{
		foreach (AudioSource source in sound_sources)
		{
			if (!source.isPlaying && source.time == 0f)
				return source;
		}
		AudioSource new_source = gameObject.AddComponent<AudioSource>();
		sound_sources.Add(new_source);
		return new_source;
	}

	void StartSource(AudioSource source)
	{
		// released first so the manager lists each source once.
		AudioManager.GetInstance().ReleaseSource(source);
		AudioManager.GetInstance().Play(source);
	}
}

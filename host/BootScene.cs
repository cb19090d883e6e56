// The "Boot" scene: the persistent object with PlayerData, MKServices2015 and AudioController.
using System;
using UnityEngine;

namespace Host
{
	public static class BootScene
	{
		public static void Build()
		{
			GameObject boot = Host.Build.Go("PlayerData");
			boot.Add<MKServices2015>();

			AudioController ac = boot.Add<AudioController>();
			ac.musics = Clips(typeof(MusicsNames), 60f);
			ac.sounds = Clips(typeof(SoundsNames), 1f);

			PlayerData pd = boot.Add<PlayerData>();
			pd.save = new Save();
			pd.default_avatar_img = Art.Texture("default_avatar");
			pd.normal_font = Art.Font("normal_font");
			pd.pl_ru_font = Art.Font("pl_ru_font");

			pd.car_prefabs = CarPrefabs.Build();   // engine prefabs: kept across loads, never woken

			boot.Add<PutApplicationInBackground>();
		}

		// One clip per enum value, in enum order, named after the value.
		static AudioClip[] Clips(Type values, float length)
		{
			string[] names = Enum.GetNames(values);
			AudioClip[] clips = new AudioClip[names.Length];
			for (int i = 0; i < names.Length; i++)
				clips[i] = Art.Audio(names[i].ToLowerInvariant(), length);
			return clips;
		}
	}
}

// Registers the scenes by name: "Boot" (loaded first), "LoadingScreen", "MainMenu" and the race under each track's name.
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("Boot", BootScene.Build);
			Engine.RegisterScene("LoadingScreen", LoadingScene.Build);
			Engine.RegisterScene("MainMenu", MenuScene.Build);
			foreach (string track in MenuScene.TrackNames)
				Engine.RegisterScene(track, RaceScene.Build);
		}
	}
}

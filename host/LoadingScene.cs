// The "LoadingScreen" scene: LoadScreen with its texts and bar images.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class LoadingScene
	{
		public static void Build()
		{
			GameObject gui = Host.Build.Go("GUI_Loading");
			gui.Add<Canvas>();
			Host.Build.Text("Loading_text", gui, "Laddar");
			Host.Build.Text("Loading_percentage", gui, "0%");
			Image bkg = Host.Build.Go<Image>("Bar_bkg", gui);
			// Bar is built as a child of Bar_bkg, so it is placed and scaled with the background
			// it fills.
			Image bar = Host.Build.Go<Image>("Bar", bkg.gameObject);
			bkg.sprite = Art.Sprite("loading_bar_bkg");
			bar.sprite = Art.Sprite("loading_bar");
			// The fill starts at 0, the empty end of its 0 to 1 range; LoadScreen is then given
			// both images.
			bar.fillAmount = 0f;
			LoadScreen ls = gui.Add<LoadScreen>();
			ls.bar_bkg = bkg;
			ls.bar = bar;
		}
	}
}

using System;
using System.IO;
using System.Linq;
using Host;
using Xunit;

public class StartTests
{
	static string[] Play(string data, string input)
	{
		StringWriter output = new StringWriter();
		Runner runner = new Runner(data, output);
		runner.Start();
		runner.RunAll(new StringReader(input));
		return output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
	}

	[Fact]
	public void FirstStartShowsLoadingMenuMusicAndCameraPopupOnce()
	{
		string data = Path.Combine(Path.GetTempPath(), "start_" + Guid.NewGuid().ToString("N"));
		string[] first = Play(data, "frames 400\nquit\n");
		string loading = Localization.getText("MKRace.Loading");
		Assert.Contains("text GUI_Loading/Loading_text: " + loading, first);
		Assert.Contains(first, l => l.StartsWith("text GUI_Loading/Loading_percentage: ") && l.EndsWith("%"));
		Assert.Contains("scene loaded: MainMenu", first);
		Assert.Contains("sound PlayerData: main_menu", first);
		Assert.Contains("animation GUI_MainMenu: GoToCameraPermission", first);
		Assert.Contains("text GUI_MainMenu/Camera_permission_popup/camera_permission_text1: " + Localization.getText("MKRace.foto_permissions_baloon_1"), first);
		Assert.DoesNotContain(first, l => l.StartsWith("error: "));

		string[] second = Play(data, "frames 400\nshow PlayerData\n");
		Assert.Contains("scene loaded: MainMenu", second);
		Assert.DoesNotContain("animation GUI_MainMenu: GoToCameraPermission", second);
		Assert.Contains("PlayerData.save.need_to_ask_camera_permission = False", second);
		Directory.Delete(data, true);
	}
}

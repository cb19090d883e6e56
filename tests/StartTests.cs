/*
 * Runs the game twice on the same data folder. The first run must show loading, the main menu, its
 * music and the camera permission popup without errors. The second run reads the save and shows no
 * popup.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartShowsLoadingMenuMusicAndCameraPopupOnce()
	{
		string data;
		using (Session first_start = new Session())
		{
			data = first_start.data;
			// In 400 frames the first start runs from loading to the popup, and quit ends it. The
			// folder is kept for the second start.
			string[] first = first_start.Do("frames 400\nquit\n");
			string loading = Localization.getText("MKRace.Loading");
			Assert.Contains("text GUI_Loading/Loading_text: " + loading, first);
			Assert.Contains(first, l => l.StartsWith("text GUI_Loading/Loading_percentage: ") && l.EndsWith("%"));
			Assert.Contains("scene loaded: MainMenu", first);
			Assert.Contains("sound PlayerData: main_menu", first);
			Assert.Contains("animation GUI_MainMenu: GoToCameraPermission", first);
			Assert.Contains("text GUI_MainMenu/Camera_permission_popup/camera_permission_text1: " + Localization.getText("MKRace.foto_permissions_baloon_1"), first);
			Assert.DoesNotContain(first, l => l.StartsWith("error: "));

			// a second start on the same folder reads the save and asks no more
			using (Session second_start = new Session(data))
			{
				string[] second = second_start.Do("frames 400\nshow PlayerData\n");
				Assert.Contains("scene loaded: MainMenu", second);
				Assert.DoesNotContain("animation GUI_MainMenu: GoToCameraPermission", second);
				// need_to_ask_camera_permission False shows the first run's answer was saved.
				Assert.Contains("PlayerData.save.need_to_ask_camera_permission = False", second);
			}
		}
	}
}

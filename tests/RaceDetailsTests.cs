using System.Linq;
using UnityEngine;
using Xunit;

// The tutorial, pause and background, track building, rendering helpers
// and sound; then their rules.
public class RaceDetailsTests
{
	// After the menu loads, the save as the garage and the track map leave it (a Monster car: the
	// pull-back start), then the track's load as MenuCameraController does it.
	static PlayerData ToRace(Session s, bool tutorial_done, bool force = false)
	{
		return s.ToRace(CarsNames.MONSTER_RED, "frames 400\n", "frames 60\n", tutorial_done: tutorial_done,
			set: pd => pd.force_direction_tutorial = force);
	}

	const string PULL = "down 640 500\nmove 640 250\nup 640 250\n";

	// The pin car's start: a drag down, then a tap on the pin where the hint shows it.
	static string Pin(Session s)
	{
		s.Do("down 640 500\nmove 640 350\nmove 640 200\nup 640 200\nframes 60\n");
		return Session.PinTap() + "show RaceLogic\n";
	}

	[Fact]
	public void TutorialSlowsTimeUntilItsSideIsPressedThenNeverAgain()
	{
		using (Session s = new Session())
		{
			// a pin car: the tap on the pin (screen middle) that starts the race steers no side
			PlayerData pd = s.ToRace(CarsNames.PINCAR_RED, "frames 400\n", "frames 60\n", tutorial_done: false);
			string[] shown = s.Do(Pin(s) + "frames 5\nshow PlayerData\n");
			Assert.Equal("False", Session.Value(shown, "RaceLogic.start_minigame_active"));
			Assert.Contains("PlayerData.save.tutorial_right_done = False", shown);
			// plain steering counts for a side (force_direction_tutorial off)
			shown = s.Do("down 100 360\nup 100 360\nshow PlayerData\n");
			Assert.Contains("PlayerData.save.tutorial_left_done = True", shown);
			s.Until("frames 10\n", "animation GUI/Tutorial: Right");
			s.Do("frames 50\n");
			Assert.Equal(0f, Time.timeScale);

			// then time climbs back to 1 over one real second, and the cars move at its pace: over ten
			// frames from half speed on, well short of their full-speed way
			string[] pressed = s.Do("down 1200 360\nup 1200 360\nframes 24\n");
			Assert.Contains("animation GUI/Tutorial: stop", pressed);
			Assert.InRange(Time.timeScale, 0.49f, 0.51f);
			Rigidbody car = GameObject.Find("Opponent1").GetComponent<Rigidbody>();
			Vector3 at = car.transform.position;
			float full = car.velocity.magnitude * 10 * 0.02f;
			s.Do("frames 10\n");
			Assert.InRange(Vector3.Distance(at, car.transform.position), 0.4f * full, 0.8f * full);
			string[] done = s.Do("frames 20\nshow Tutorial\nshow PlayerData\n");
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains("Tutorial.enabled = False", done);
			Assert.Contains("PlayerData.save.tutorial_right_done = True", done);

			// saved with the race, and the next race has none
			Session.Find<RaceLogic>().EndRace();
			pd.save.tutorial_left_done = false;
			pd.Load();
			Assert.True(pd.save.tutorial_left_done && pd.save.tutorial_right_done);
			s.Race(pd, "frames 60\n");
			string[] next = s.Do(Pin(s) + "frames 200\nshow Tutorial\n");
			Assert.Contains("Tutorial.enabled = False", next);
			Assert.DoesNotContain(next, l => l == "animation GUI/Tutorial: Right" || l == "animation GUI/Tutorial: Left");
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void ForcedTutorialIgnoresPlainSteering()
	{
		using (Session s = new Session())
		{
			ToRace(s, false, true);
			string[] lines = s.Do(PULL + "down 1200 360\nup 1200 360\nshow PlayerData\n");
			Assert.Contains("PlayerData.save.tutorial_right_done = False", lines);
			Assert.Contains("Tutorial.enabled = True", s.Do("show Tutorial\n"));
		}
	}

	[Fact]
	public void FocusLossPausesTheRaceUntilThePanelClosesAndEscapeGoesToTheBackground()
	{
		using (Session s = new Session())
		{
			ToRace(s, true);
			AudioSource engine = GameObject.Find("Player").GetComponent<AudioSource>();
			string[] paused = s.Do("focus off\n" + PULL + "frames 5\nshow RaceLogic\n");
			Assert.Contains("animation GUI/Options: GoToOptions", paused);
			Assert.Contains("RaceLogic.start_minigame_active = True", paused);   // the pull was ignored
			Assert.Equal(0f, Time.timeScale);
			Assert.False(engine.isPlaying);

			string[] resumed = s.Do("focus on\nclick B_Pause\n" + PULL + "frames 5\nshow RaceLogic\n");
			Assert.Contains("animation GUI/Options: ExitOptions", resumed);
			Assert.Contains("sound Player: engine_loop", resumed);
			Assert.Contains("RaceLogic.start_minigame_active = False", resumed);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(engine.isPlaying);

			string[] escape = s.Do("key Escape\n");
			Assert.Contains("animation GUI/Options: GoToOptions", escape);
			Assert.Equal(0f, Time.timeScale);
			s.Do("focus on\nclick B_Pause\n");

			Session.Find<RaceLogic>().EndRace();
			string[] ended = s.Do("focus off\nframes 5\n");
			Assert.DoesNotContain("animation GUI/Options: GoToOptions", ended);
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void TrackMeshAndWallsFollowTheSplinesWithAndWithoutBase()
	{
		using (Session s = new Session())
		{
			ToRace(s, true);
			string[] lines = s.Do("show Track\nshow Wall\n");
			Assert.Contains("MeshFilter.sharedMesh = Track Mesh", lines);
			Assert.Contains("MeshCollider.sharedMesh = Wall Mesh", lines);

			SplineTrack track = Session.Find<SplineTrack>();
			Mesh[] walls = track.GetComponentsInChildren<MeshFilter>().Where(f => f.name == "Wall").Select(f => f.sharedMesh).ToArray();
			Mesh m = track.GetComponent<MeshFilter>().sharedMesh;
			// 36 sections of 4 vertices and 18 indices, in arrays sized for the base (6 and 30)
			Assert.Equal(222, m.vertices.Length);
			Assert.Equal(1080, m.triangles.Length);
			Assert.Equal(147, m.triangles.Max());
			Assert.All(m.triangles.Skip(648), i => Assert.Equal(0, i));
			Assert.Equal(74, walls[0].vertices.Length);
			Assert.Equal(216, walls[1].triangles.Length);
			// the edges at angle 0 (radius 6.5 and 11.5) moved in by 0.1; the tops one unit up
			Assert.True(Vector3.Distance(new Vector3(6.6f, 0, 0), walls[0].vertices[0]) < 1e-3f);
			Assert.True(Vector3.Distance(new Vector3(11.4f, 1, 0), walls[1].vertices[1]) < 1e-3f);
			// the centre line is a circle of radius 9
			Assert.InRange(track.GetApproximatedTrackLength(), 2 * Mathf.PI * 9 - 0.1f, 2 * Mathf.PI * 9 + 0.05f);

			track.connect_track_with_base = true;
			track.base_altitude = -1f;
			track.UpdateTrackMesh();
			m = track.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(222, m.vertices.Length);
			Assert.Equal(221, m.triangles.Max());
			Assert.Equal(new Vector3(m.vertices[0].x, -1, m.vertices[0].z), m.vertices[4]);
			Assert.True(Vector3.Distance(new Vector3(6.6f, 0, 0), walls[0].vertices[0]) < 1e-3f);
			track.base_altitude = 0.5f;
			track.UpdateTrackMesh();
			Assert.Equal(0.5f, track.GetComponent<MeshFilter>().sharedMesh.vertices[0].y);
			// with one wall left the track is still built, without walls
			GameObject.Find("Wall").name = "Wall_gone";
			track.base_altitude = 0.25f;
			track.UpdateTrackMesh();
			Assert.Equal(0.25f, track.GetComponent<MeshFilter>().sharedMesh.vertices[0].y);
		}
	}

	[Fact]
	public void ShadowMapperAndShadersSetUpEachFrameInTheRace()
	{
		using (Session s = new Session())
		{
			RenderSettings.fogColor = new Color(0.2f, 0.3f, 0.4f, 1f);
			ToRace(s, true);
			RenderSettings.fogColor = new Color(1f, 0f, 0f, 1f);
			string[] lines = s.Do(PULL + "frames 2\nshow ShadowCamera\nshow XUP_Shaders\nshow Player\nshow Billboard\n");
			Assert.Contains("Camera.orthographic = True", lines);
			Assert.Contains("Camera.orthographicSize = 45", lines);
			Assert.Contains("XUP_Shaders._params.to_initialize = False", lines);
			Assert.Contains("XUP_Shaders._params.FogColor = RGBA(0.200, 0.300, 0.400, 1.000)", lines);
			foreach (string empty in new[] { "PlayerInput", "XUP_FieldAnim", "XUP_Expression" })
				Assert.Contains(empty + ".enabled = True", lines);
			Assert.DoesNotContain(lines, l => l.StartsWith("error: "));

			XUP_ShadowMapper mapper = Session.Find<XUP_ShadowMapper>();
			Camera cam = mapper.mapping_cam;
			Assert.True(Vector3.Distance(mapper.transform.position + Vector3.up * 45f, cam.transform.position) < 1e-3f);
			Assert.Equal(94.5f, cam.farClipPlane, 3);
			Assert.Same(mapper.map, cam.targetTexture);
			Assert.Equal(1f / 94.5f, Shader.GetGlobalFloat("_ShadowCameraFarPlaneInverse"), 5);
			Assert.Equal(cam.worldToCameraMatrix, Shader.GetGlobalMatrix("_XUP_World2ShadowLocal"));
			Assert.Equal(new Color(0.2f, 0.3f, 0.4f, 1f), RenderSettings.fogColor);
		}
	}

	[Fact]
	public void MaterialParametersScreenMapsAndMeshProjector()
	{
		Engine.Reset();
		RenderSettings.fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		Material m = new Material(new Shader("XUP"));
		m.SetFloat("_XUP_Shader_", 1f);
		m.SetColor("_FogColor", new Color(1f, 0.5f, 0f, 1f));
		m.SetColor("_EmissiveColor", new Color(0.25f, 0.25f, 0.25f, 1f));
		m.SetColor("_EmissiveSpike", Color.white);
		m.SetFloat("_EmissiveIntensity", 2f);
		m.SetFloat("_EmissiveDistribution", 0.5f);
		m.SetColor("_VarMult", Color.white);
		m.SetFloat("_AlphaPremultiplier", 0.75f);
		m.SetFloat("_AlphaOffset", 0.25f);
		m.SetColor("_AlbedoColor", new Color(1f, 0f, 0f, 0.5f));
		m.SetFloat("_AlphaFallOffIntensity", 0.5f);
		m.SetFloat("_AlphaFallOffPower", 2f);
		m.SetFloat("_AlphaFallOffLevel", 4f);
		m.SetTexture("_NTex", null);
		m.SetColor("_SpecularColor", Color.white);
		m.SetFloat("_SpecularLevel", 0.5f);
		m.SetFloat("_SpecularIntensity", 0.5f);
		m.SetVector("_UVAnimatorAlbedo", new Vector4(1, 2, 3, 4));
		m.SetColor("_RimColor", new Color(1f, 0f, 0f, 1f));
		m.SetFloat("_RimIntensity", 2f);
		m.SetFloat("_RimLevel", 0.5f);
		m.SetFloat("_RimPower", 3f);
		m.SetFloat("_RenderOrder", 5f);
		m.SetFloat("_Mode", 1f);
		new GameObject("r").AddComponent<MeshRenderer>().sharedMaterial = m;
		XUP_Shaders.RefreshMaterials();

		Assert.Equal(new Color(0.5f, 0.25f, 0f, 1f), m.GetColor("_XUP_FogColor"));
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 2f), m.GetColor("_EmissiveA"));
		Assert.Equal(new Vector4(-0.5f, 4f, -1f, 2f), m.GetVector("_EmissiveParams"));
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.75f), m.GetColor("_VarMultiplier"));
		Assert.Equal(new Color(0.5f, 0f, 0f, 0.25f), m.GetColor("_VarAdditioner"));
		Assert.Equal(new Vector4(2f, 2f, 0.5f, 0f), m.GetVector("_AlphaFallOffParams"));
		Assert.Equal(new Vector4(0.25f, 0.25f, 0.25f, 0.25f), m.GetVector("_SpecularColorPremult"));
		Assert.Equal(new Vector4(1, 2, 3, 4), m.GetVector("_MainTex_animUV"));
		Assert.Equal(new Vector4(1f, 0f, 0f, 3f), m.GetVector("_RimColorPremult"));
		// render order Transparent kept; alpha blending
		Assert.Equal(3000, m.renderQueue);
		Assert.Equal(10f, m.GetFloat("_DstBlend"));
		m.SetFloat("_RenderOrder", 0f);
		m.SetFloat("_Mode", 0f);
		XUP_Shaders.MaterialChanged(m);
		Assert.Equal(2000, m.renderQueue);
		Assert.Equal(0f, m.GetFloat("_DstBlend"));

		XUP_Shaders.SetupMaterialWithScreenMap(m, XUP_Shaders.ScreenMaps.FirstDownSampled);
		Assert.Equal(104, m.renderQueue);
		Assert.True(m.HasProperty("_ScreenRT"));

		Assert.NotNull(new GameObject("p").AddComponent<XUP_MeshProjector>().GetComponent<MeshFilter>());
	}

	[Fact]
	public void PauseAllSoundsPausesWhatPlaysAndResumeSkipsTheDroppedAndReleased()
	{
		using (Session s = new Session())
		{
			s.Do("frames 400\n");
			AudioController ac = Session.Find<AudioController>();
			AudioManager am = AudioManager.GetInstance();
			ac.PlaySound(SoundsNames.CLICK_1);
			s.Do("frames 60\n");                 // the 1 s click is over
			ac.PlaySound(SoundsNames.BOOST);
			AudioSource[] sources = ac.GetComponents<AudioSource>();
			AudioSource music = sources.First(a => a.clip.name == "main_menu");
			AudioSource boost = sources.First(a => a.clip.name == "boost" && a.isPlaying);
			am.ReleaseSource(boost);
			AudioSource radio = new GameObject("Radio").AddComponent<AudioSource>();
			radio.clip = Host.Art.Audio("radio", 9f);
			am.Play(radio);
			ac.PlaySound(SoundsNames.STAR_PICKUP_1);
			s.Do("frames 1\n");

			am.PauseAllSounds();
			Assert.False(music.isPlaying);
			Assert.True(boost.isPlaying);
			// a sound played meanwhile takes no source the pause holds, and is not started again when
			// it is over; a paused source destroyed meanwhile is skipped
			ac.PlaySound(SoundsNames.CLICK_2);
			UnityEngine.Object.Destroy(radio.gameObject);
			s.Do("frames 60\n");
			am.ResumeAllSounds();
			string[] resumed = s.Do("frames 0\n");
			Assert.Contains("sound PlayerData: main_menu", resumed);
			Assert.Contains("sound PlayerData: star_pickup_1", resumed);
			Assert.DoesNotContain(resumed, l => l.EndsWith(": click_1") || l.EndsWith(": click_2") || l.EndsWith(": boost") || l.StartsWith("sound Radio"));
			Assert.True(music.isPlaying);
			// a source paused by one pause and never resumed (the race was left) is not played by the
			// resume that follows the next pause
			am.PauseAllSounds();
			am.PauseAllSounds();
			am.ResumeAllSounds();
			Assert.False(music.isPlaying);
		}
	}
}

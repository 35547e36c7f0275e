using System.Globalization;
using UnityEngine;
using Xunit;

public class WorldTests : EngineTest
{
	static Transform Cam { get { return Camera.main.transform; } }
	static Vector3 Player { get { return KyaraController.Inst.transform.position; } }
	static float CamDistance(float height) { return Vector3.Distance(Cam.position, Player + Vector3.up * height); }
	static bool Shown(string name) { return Find<Renderer>(name).enabled; }
	static string Mat(string name) { return Find<Renderer>(name).sharedMaterial.name; }

	static string At(string command, Vector3 p)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", command, p.x, p.y, p.z);
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
	}

	// Scrolling out shows the map with the player's marker; a visited target's sphere teleports, an unvisited one does nothing; scrolling in (once the map is up) hides it.
	[Fact]
	public void MapShowsThePlayerAndTeleportsOnlyToVisitedTargets()
	{
		NewGame();
		Play("clickat 6 0 -6", "wait 2.5", "clickat -5 0 5", "wait 2.5", "scroll -1", "wait 1.1");
		Assert.Equal(InputMgr.InputState.Overview, State);
		Assert.True(Shown("Map") && Shown("kyaramarker"));
		Near(new Vector3(1.27f, -0.12f, 0f), GameObject.Find("kyaramarker").transform.localPosition, 0.01f);

		Play(At("clickat", GameObject.Find("PeakSphere").transform.position), "wait 0.5");
		Near(new Vector3(-5f, 0f, 5f), Player);
		Assert.Equal(InputMgr.InputState.Overview, State);

		Play(At("clickat", GameObject.Find("VillageSphere").transform.position), "wait 1.1");
		Near(new Vector3(6f, 0f, -6f), Player);
		Assert.Equal(InputMgr.InputState.Normal, State);
		Assert.False(Shown("Map"));

		Play("scroll -1", "scroll 1", "wait 1.1");
		Assert.True(Shown("Map"));
		// A sphere held while the map goes away moves nobody.
		Play("scroll 1", At("hold", GameObject.Find("VillageSphere").transform.position) + " 0.9", "wait 0.2");
		Near(new Vector3(6f, 0f, -6f), Player);
		Assert.False(Shown("Map") || Shown("kyaramarker"));
		Assert.Equal(InputMgr.InputState.Normal, State);
	}

	// The camera follows the player, zooms in and out with the wheel (not on to the map at once), turns by right-drag and arrow keys, and a wall pulls it in.
	[Fact]
	public void CameraFollowsZoomsTurnsAndIsPulledInByAWall()
	{
		NewGame();
		Play("clickat 3 0 -4", "wait 2", "scroll 1", "wait 1.5");
		Assert.Equal(10, CamDistance(1.5f), 0.5);
		Assert.Equal(3, Cam.position.x, 0.5);
		Play("scroll -1", "scroll -1", "wait 1.5");
		Assert.Equal(InputMgr.InputState.Normal, State);
		Near(Player + new Vector3(0f, 27f, -15f), Cam.position, 0.5f);

		Play("drag 200 0.5");
		float dragged = Cam.eulerAngles.y;
		Assert.InRange(dragged, 4f, 10f);
		Play("axis Horizontal 1 0.5");
		Assert.InRange(Cam.eulerAngles.y - dragged, 10f, 18f);
		Assert.Equal(30, CamDistance(1f), 0.5);

		Play("clickat 0 0 -20", "wait 3");
		Assert.InRange(CamDistance(1f), 3f, 15f);
		Assert.True(Cam.position.z > -24.5f);
	}

	// Once turned, a camera pulled in by the wall goes back out when the player steps clear of it.
	[Fact]
	public void TurnedCameraReturnsToItsDistanceOnceTheWallIsClear()
	{
		NewGame();
		Play("axis Horizontal 1 2.6", "clickat 0 0 -23", "wait 4");
		Assert.InRange(Cam.eulerAngles.y, 75f, 85f);
		Assert.InRange(CamDistance(1f), 3f, 25f);
		Play("clickat -12 0 -23", "wait 3");
		Assert.Equal(30, CamDistance(1f), 1.0);
	}

	// Holding both buttons swaps the NPCs' materials to the highlight ones; releasing swaps them back.
	[Fact]
	public void BothButtonsHighlightTheNpcs()
	{
		NewGame();
		Play("both 1");
		Assert.Equal("npcsActive", Mat("TomMesh"));
		Assert.Equal("npcsActive", Mat("ElderMesh"));
		Assert.Equal("catmoufobjects1Active", Mat("FlowerMesh"));
		Play("wait 0.1");
		Assert.Equal("npcs (Instance)", Mat("TomMesh"));
		Assert.Equal("catmoufobjects1 (Instance)", Mat("FlowerMesh"));
	}

	// Entering the house's trigger plays its disappear state and lights the player by the interior light; leaving plays appear.
	[Fact]
	public void BuildingOpensWhileThePlayerIsInside()
	{
		NewGame();
		int player = 1 << LayerMask.NameToLayer("Player");
		Animator house = Find<Animator>("house1");
		Play("clickat -25 0 0", "wait 3");
		Assert.Equal("house1disappear", house.currentState);
		Assert.Equal(0, Find<Light>("TheSun").cullingMask & player);
		Assert.Equal(player | 1, Find<Light>("Interiorlight").cullingMask);
		Assert.False(Find<Collider>("house1camera").enabled);

		Play("clickat -10 0 0", "wait 3");
		Assert.Equal("house1appear", house.currentState);
		Assert.Equal(-1, Find<Light>("TheSun").cullingMask);
		Assert.Equal(1, Find<Light>("Interiorlight").cullingMask);
		Assert.True(Find<Collider>("house1camera").enabled);
	}

	// The sea grows quieter and the wind louder as the player climbs.
	[Fact]
	public void AmbientSoundFollowsThePlayersHeight()
	{
		NewGame();
		AudioSource[] a = GameObject.Find("Ambient").GetComponents<AudioSource>();
		Assert.Equal(0.74f, a[0].volume, 2);
		Assert.Equal(0.16f, a[1].volume, 2);
		Play("clickat -30 12 35", "wait 6");
		Assert.Equal(12f, Player.y, 1);
		Assert.Equal(0.49f, a[0].volume, 2);
		Assert.Equal(0.41f, a[1].volume, 2);
	}

	// The elder's dialog ends the game: fade, end clip, constellation, RIP label, credits; then the menu button brings the menu back.
	[Fact]
	public void EndGameRunsToTheCreditsAndBackToTheMenu()
	{
		NewGame();
		Transform ui = GameObject.Find("UICamera").transform;
		GameObject constellation = Cam.Find("Renrerelconstellation").gameObject, rip = ui.Find("RIPlabel").gameObject, credits = ui.Find("creditspanel").gameObject;
		AudioSource music = Camera.main.GetComponent<AudioSource>();
		Play("clickat 8 1 12", "wait 4", "click 640 360", "wait 3", "click 640 360", "wait 3", "click 640 360", "wait 1.5");
		Assert.True(Find<UITexture>("FadeOverlay").alpha > 0.5f);
		Assert.Null(GameObject.Find("MusicandSound"));

		Play("wait 1");
		Assert.True(Camera.main.GetComponent<Animation>().IsPlaying("cam_end_game"));
		Assert.Equal("end_music_1", music.oneShots[^1].name);
		Assert.False(constellation.activeSelf);

		Play("wait 21");
		Assert.True(constellation.activeSelf);
		Assert.Equal("end_music_2", music.oneShots[^1].name);
		Near(Vector3.zero, Player);
		Assert.False(rip.activeSelf);

		Play("wait 12");
		Assert.True(rip.activeSelf);
		Assert.Equal(1f, rip.GetComponent<UILabel>().alpha, 2);
		Assert.False(credits.activeSelf);

		Play("wait 13");
		Assert.True(credits.activeSelf);
		Assert.Equal(InputMgr.InputState.Notification, State);

		Play("wait 180");
		Assert.Equal(InputMgr.InputState.CreditsDone, State);
		Near(new Vector3(-1000f, 0f, -1000f), Player);

		Play("button MenuButton", "wait 3");
		Assert.Equal(InputMgr.InputState.MenuLook, State);
		Assert.NotNull(GameObject.Find("START_Newgamebutton"));
		Assert.False(constellation.activeSelf || credits.activeSelf);
		Assert.NotNull(GameObject.Find("MusicandSound"));
	}

	// FaceCamera, Rotayshun, AutoDestruct, AutoDestructRender and UIViewport in the level.
	[Fact]
	public void SceneEffectsDoTheirWork()
	{
		NewGame();
		Assert.Null(GameObject.Find("Sparkle"));
		GameObject gizmo = GameObject.Find("GizmoBox");
		Assert.True(gizmo.GetComponent<Renderer>() == null && gizmo.GetComponent<Collider>() == null);

		Camera mini = Find<Camera>("MinimapCam");
		Vector3 tl = Camera.main.WorldToScreenPoint(GameObject.Find("MinimapTL").transform.position);
		Vector3 br = Camera.main.WorldToScreenPoint(GameObject.Find("MinimapBR").transform.position);
		Near(new Vector3(tl.x, tl.y, br.x), new Vector3(mini.rect.xMin * Screen.width, mini.rect.yMax * Screen.height, mini.rect.xMax * Screen.width), 0.5f);
		Assert.Equal(br.y, mini.rect.yMin * Screen.height, 0.5);
		Assert.True(mini.rect.height > 0f);
		Assert.Equal(mini.rect.height, mini.orthographicSize, 4);

		Transform disco = GameObject.Find("DiscoLight").transform;
		Play("drag 400 1");
		float yaw = disco.eulerAngles.y;
		Play("wait 1");
		Assert.Equal(10, Mathf.DeltaAngle(yaw, disco.eulerAngles.y), 0.01);
		Color c = disco.GetComponent<Light>().color, expected = Color.Lerp(Color.red, Color.blue, Mathf.PingPong(Time.time, 2f) / 2f);
		Near(new Vector3(expected.r, expected.g, expected.b), new Vector3(c.r, c.g, c.b), 0.02f);

		Assert.True(Cam.eulerAngles.y > 20f);
		Near(-Cam.forward, GameObject.Find("Signpost").transform.forward, 0.02f);
	}
}

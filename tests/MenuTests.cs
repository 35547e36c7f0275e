/*
 * Drives the title screens and menus with scripted commands passed to Play, then checks scene
 * objects, label texts, screen and quality settings and the quit flag. Menu, Press and Scrolled
 * wrap the common command patterns. Each test starts either a level or a new game, and then walks
 * through a fixed sequence of button presses.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : EngineTest
{
	// Clicks menu buttons one after another, each time waiting out the panels' drop and rise.
	static void Menu(params string[] buttons)
	{
		foreach (string b in buttons) Play("button " + b, "wait 1.2");
	}

	/// <summary>
	/// All presses go into a single Play call with no wait between them, so a long run scrolls as
	/// far as the panel allows.
	/// </summary>
	static void Press(string button, int times)
	{
		Play(Enumerable.Repeat("button " + button, times).ToArray());
	}

	static float Scrolled(string panel)
	{
		// The local y is read only after three seconds, so the asserted value is where the panel
		// has come to rest.
		Play("wait 3");
		return GameObject.Find(panel).transform.localPosition.y;
	}

	[Fact]
	public void SplashShowsTheLogoAndAClickBringsTheLevelSooner()
	{
		Scenes.Register();
		Engine.LoadScene(Scenes.Splash);
		GUITexture logo = Find<GUITexture>("SplashLogo");
		Play("wait 5.2");
		// The logo must be fully opaque after 5.2 s. A centre click then leaves it half faded 1.5
		// s later, with the Managers object not yet loaded; 1.6 s after that, the level has
		// replaced the splash.
		Assert.True(logo.enabled && logo.color.a >= 1f);
		Play("click 640 360", "wait 1.5");
		Assert.InRange(logo.color.a, 0.3f, 0.7f);
		Assert.Null(GameObject.Find("Managers"));
		Play("wait 1.6");
		Assert.NotNull(GameObject.Find("Managers"));
		Assert.Null(GameObject.Find("SplashLogo"));
	}

	[Fact]
	public void StartMenuOpensAndHelpAndCreditsScrollBetweenTheirEnds()
	{
		StartLevel();
		Assert.NotNull(GameObject.Find("START_Newgamebutton"));
		Assert.Null(GameObject.Find("MenuRestart"));
		Menu("START_Optionsbutton", "OPT_Helpbutton");
		Press("HelptextDownarrow", 50);
		// Fifty presses each way are enough to reach the panel's ends, so 8.8 and -0.2 are the
		// clamped limits, compared to three decimal places. One Up press on the credits already
		// sits at -0.2, and 190 Down presses reach 36.2.
		Assert.Equal(8.8f, Scrolled("HelpContentPanel"), 3);
		Press("HelptextUparrow", 50);
		Assert.Equal(-0.2f, Scrolled("HelpContentPanel"), 3);
		Menu("HELP_Backbutton", "OPT_Creditsbutton");
		Press("CreditsUparrow", 1);
		Assert.Equal(-0.2f, Scrolled("CreditsContentPanel"), 3);
		Press("CreditsDownarrow", 190);
		Assert.Equal(36.2f, Scrolled("CreditsContentPanel"), 3);
	}

	[Fact]
	public void VideoSettingsChangeOnlyThroughTheApplyPrompt()
	{
		StartLevel();
		int quality = QualitySettings.GetQualityLevel();
		// The same three changes are made twice: first they are backed out of at the prompt, then
		// they are confirmed.
		string[] change = { "button ResolutionDownarrow", "button QualityUparrow", "button OPT_TogglebuttonFullscreen" };
		Menu("START_Optionsbutton", "OPT_Videobutton");
		Play(change);
		Assert.Equal("1920x1080", Find<UILabel>("Resolutionlabel").text);
		// The label shows the name one index below the starting level, so the test needs a
		// starting quality of at least 1.
		Assert.Equal(QualitySettings.names[quality - 1], Find<UILabel>("Qualitylabel").text);
		Assert.NotNull(GameObject.Find("MenutextOn"));
		Menu("VID_Backbutton");
		Assert.Equal("Apply setting changes?", Find<UILabel>("Promptlabel").text);
		Menu("PMT_Backbutton", "OPT_Videobutton");
		// Backing out of the prompt leaves the screen windowed at 1280x720 at the old quality, and
		// the label goes back to match.
		Assert.Equal("1280x720 False " + quality, Screen.width + "x" + Screen.height + " " + Screen.fullScreen + " " + QualitySettings.GetQualityLevel());
		Assert.Equal("1280x720", Find<UILabel>("Resolutionlabel").text);
		Play(change);
		Menu("VID_Backbutton", "PMT_Confirmbutton");
		Assert.Equal("1920x1080 True " + (quality - 1), Screen.width + "x" + Screen.height + " " + Screen.fullScreen + " " + QualitySettings.GetQualityLevel());
		Menu("OPT_Videobutton", "VID_Backbutton");
		// With nothing changed, Back returns straight to the options buttons without a prompt.
		Assert.NotNull(GameObject.Find("OPT_Helpbutton"));
	}

	[Fact]
	public void InGameMenuResumesPlayAndQuitAsksFirst()
	{
		NewGame();
		Play("button MenuButton", "wait 1");
		Assert.Equal(InputMgr.InputState.MenuLook, State);
		// After resuming, a world click at (3, 0, -4) must bring the character to within 0.1 of
		// that point.
		Play("button RST_Resumegamebutton", "wait 2", "clickat 3 0 -4", "wait 2");
		Assert.Null(GameObject.Find("MenuRestart"));
		Assert.True(Vector3.Distance(new Vector3(3f, 0f, -4f), KyaraController.Inst.transform.position) < 0.1f);
		Play("button MenuButton", "wait 1");
		Menu("RST_Quitbutton");
		Assert.Equal("Do you really want to leave me?", Find<UILabel>("Promptlabel").text);
		Menu("PMT_Backbutton");
		Assert.False(Engine.QuitRequested);
		Menu("RST_Quitbutton", "PMT_Confirmbutton");
		Assert.True(Engine.QuitRequested);
	}
}

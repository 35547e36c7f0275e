/*
 * Checks save slots through the in-game menu. It starts new games in further slots, loads slots
 * back, deletes one, and checks that inventory, tasks, dialog variables, walking mode and the
 * day-night time return per slot. Talk walks to a world point and waits for the dialog, and the
 * command arrays then click through it with fixed timings. NewSlot and LoadSlot go through the
 * menu and its confirm prompt. Several tests read PlayerPrefs keys directly, named after the slot.
 */
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest
{
	/// <summary>
	/// Tom and Flower are world points for clickat, and Click presses the screen centre.
	/// </summary>
	const string Click = "click 640 360", Tom = "-8 1 12", Flower = "4 0.5 6";
	static readonly Color Midday = new Color(1f, 0.95f, 0.85f);
	/// <summary>
	/// Task and Chat pick the dialog choices C_1 and C_2. The tests rely on Task bringing midday
	/// and Chat bringing evening.
	/// </summary>
	static readonly string[] TwoPages = { "wait 1.5", Click, "wait 0.3", Click, "wait 0.3", Click, "wait 0.3", Click, "wait 1.5" },
		Task = { "button C_1", "wait 3", Click, "wait 0.3", Click, "wait 1.5", Click, "wait 0.3", Click, "wait 1.5" },
		Chat = { "button C_2", "wait 3.5", Click, "wait 1", Click, "wait 0.5", Click, "wait 2", Click, "wait 0.3", Click, "wait 1.5" },
		Pick = { "wait 1.5", Click, "wait 0.3", Click, "wait 3" };

	// Walks to someone, waits until the talk begins, then plays the commands.
	static void Talk(string at, params string[] then)
	{
		Play("clickat " + at);
		// Polls at most 300 times at 0.1 s each (30 s). The commands are played even if the dialog
		// never started.
		for (int i = 0; i < 300 && State != InputMgr.InputState.InDialog; i++) Play("wait 0.1");
		Play(then);
	}

	// A new game from the in-game menu; with a full wait it goes through the intro and closes the inventory.
	static void NewSlot(float wait = 9f)
	{
		Play("button MenuButton", "wait 1", "button RST_Newgamebutton", "wait 1.2", "button PMT_Confirmbutton", "wait " + wait);
		// Only a wait above 8 s is taken as past the intro. With 0.5 s the inventory stays
		// unclosed, so the intro state can still be asserted.
		if (wait > 8f) Play("button inventory_close_btn", "wait 1");
	}

	// Loads "Save slot n" through the in-game menu; the exit fade is still running afterwards.
	static void LoadSlot(int n)
	{
		Play("button MenuButton", "wait 1", "button RST_Loadgamebutton", "wait 1.2");
		// Steps down at most five times. If no label matches, Play still loads whichever slot is
		// shown.
		for (int i = 0; i < 5 && Find<UILabel>("Fileselectlabel").text != "Save slot " + n; i++) Play("button FileselectDownarrow");
		Play("button Load_Playbutton", "wait 1.2", "button PMT_Confirmbutton");
	}

	[Fact]
	public void NewGameTakesTheNextSlotClearsTheStateAndPlaysTheIntro()
	{
		NewGame();
		Assert.Equal("Save slot 1", GameMgr.Inst.gamename);
		Talk(Tom, TwoPages);
		Play(Task);
		Talk(Flower, Pick);
		NewSlot(0.5f);
		// The slot list is stored as names joined by '%', and the new game takes the next number.
		Assert.Equal("Save slot 1%Save slot 2", PlayerPrefs.GetString("g_list"));
		Assert.Equal("Save slot 2", GameMgr.Inst.gamename);
		Assert.False(InventoryMgr.Inst.HaveItem(2) || TaskMgr.inst.IsEnabled(0));
		Assert.Equal(0, Find<InterActObject>("Tom").getVarValue(1));
		Assert.True(GameObject.Find("Flower").GetComponent<Collider>().enabled);
		Assert.Equal(Vector3.zero, KyaraController.Inst.transform.position);
		Assert.Equal(InputMgr.InputState.PlayIntro, State);
		Play("wait 1");
		Assert.True(Find<Animation>("Main Camera").IsPlaying("cam_intro"));
		Play("wait 7");
		Assert.Equal(InputMgr.InputState.ShowInventory, State);
		Assert.NotNull(GameObject.Find("inventory_close_btn"));
	}

	[Fact]
	public void LoadMenuStartsAtTheRecentSlotLoadsItAndDeletesSlots()
	{
		NewGame();
		Talk(Flower, Pick);
		NewSlot();
		Talk(Tom, TwoPages);
		Play("button C_4", "wait 3");
		// Saving PlayerPrefs before the reset lets the data outlast it. The load menu then opens
		// on the most recent slot, Save slot 2.
		PlayerPrefs.Save();
		Engine.Reset();
		StartLevel();
		Play("button START_Loadgamebutton", "wait 1.2");
		UILabel slot = Find<UILabel>("Fileselectlabel"), date = Find<UILabel>("Datelabel");
		Assert.Equal("Save slot 2", slot.text);
		// Expects a date like year-month-day followed by hour:minute with two-digit minutes.
		Assert.Matches(@"^\d{4}-\d+-\d+ \d+:\d\d$", date.text);
		Play("button FileselectUparrow");
		Assert.Equal("Save slot 1", slot.text);
		Assert.Matches(@"^\d{4}-\d+-\d+ \d+:\d\d$", date.text);
		Play("button Load_Playbutton", "wait 1.2", "button PMT_Confirmbutton", "wait 2");
		Assert.Equal("Save slot 1", GameMgr.Inst.gamename);
		Assert.True(InventoryMgr.Inst.HaveItem(2));
		Assert.False(GameObject.Find("Flower").GetComponent<Collider>().enabled);
		Play("button MenuButton", "wait 1", "button RST_Loadgamebutton", "wait 1.2", "button FileselectUparrow",
			"button Load_Deletebutton", "wait 1.2", "button PMT_Confirmbutton", "wait 1.2");
		Assert.Equal(new[] { "Save slot 2" }, GameMgr.Inst.saveGameNamesArray);
		Assert.Equal("Save slot 2", slot.text);
		// Deleting a slot removes its save-time, inventory and pickup keys. The next new game
		// reuses the freed name Save slot 1.
		Assert.False(PlayerPrefs.HasKey("Save slot 1savetime") || PlayerPrefs.HasKey("Save slot 1_inventory") || PlayerPrefs.HasKey("Save slot 1_Flower_pickup"));
		Play("button Load_Backbutton", "wait 1.2", "button RST_Newgamebutton", "wait 1.2", "button PMT_Confirmbutton", "wait 1");
		Assert.Equal("Save slot 1", GameMgr.Inst.gamename);
	}

	[Fact]
	public void MiddayAndEveningChangeTheLightAndEachSlotKeepsItsTime()
	{
		NewGame();
		Light sun = Find<Light>("TheSun");
		DncMgr dnc = DncMgr.Inst;
		Talk(Tom, TwoPages);
		Play(Task);
		Assert.Equal(Midday, sun.color);
		Assert.Same(dnc.SkyboxMorningMidDay, RenderSettings.skybox);
		NewSlot();
		Assert.Equal(dnc.MorningColor, sun.color);
		Talk(Tom, TwoPages);
		Play(Chat);
		Assert.Equal(dnc.EveningColor, sun.color);
		Assert.Same(dnc.SkyboxEvening, RenderSettings.skybox);
		Assert.Equal(dnc.EveningFogColor, RenderSettings.fogColor);
		// _DNC holds 1 for the slot that reached midday and 2 for the one that reached evening.
		Assert.Equal(1, PlayerPrefs.GetInt("Save slot 1_DNC"));
		Assert.Equal(2, PlayerPrefs.GetInt("Save slot 2_DNC"));
		LoadSlot(1);
		// At 1.3 s after the load the evening skybox is still shown. By 1.8 s the loaded slot's
		// midday light, skybox and fog are in place.
		Play("wait 1.3");
		Assert.Same(dnc.SkyboxEvening, RenderSettings.skybox);
		Play("wait 0.5");
		Assert.Equal(Midday, sun.color);
		Assert.Same(dnc.SkyboxMorningMidDay, RenderSettings.skybox);
		Assert.Equal(dnc.MorningMidDayFogColor, RenderSettings.fogColor);
	}

	[Fact]
	public void LoadingASlotShowsOnlyItsOwnTasksItemsAndDialogState()
	{
		NewGame();
		Talk(Tom, TwoPages);
		Play(Task);
		Talk(Flower, Pick);
		Talk(Tom, TwoPages);
		// Tom takes the flower and Mya walks on her hands; once the notification is clicked away the menu button is back.
		Play("wait 4", Click, "wait 1");
		// Once the notification is dismissed, the menu button is expected at y = -300.
		Assert.Equal(-300f, GameObject.Find("MenuButton").transform.localPosition.y);
		Play("button MenuButton", "wait 1");
		Assert.Equal(InputMgr.InputState.MenuLook, State);
		Play("button RST_Resumegamebutton", "wait 2");
		TaskMgr tasks = TaskMgr.inst;
		InterActObject tom = Find<InterActObject>("Tom");
		KyaraController mya = KyaraController.Inst;
		Assert.True(tasks.IsEnabled(0) && tasks.IsCompleted(0));
		Assert.Equal(1, PlayerPrefs.GetInt("Save slot 1_tasksdone"));
		Assert.True(mya.IsOnHands());
		NewSlot();
		Assert.False(tasks.IsEnabled(0) || tasks.IsCompleted(0) || mya.IsOnHands());
		Assert.Equal(1, mya.GetComponent<Animator>().GetInteger("MoveMode"));
		LoadSlot(1);
		Play("wait 2");
		Assert.True(tasks.IsEnabled(0) && tasks.IsCompleted(0) && mya.IsOnHands());
		Assert.Equal(1, tom.getVarValue(1));
		// Saved again on her feet and with Tom's variables back at zero, the slot loads so (checked at the end).
		mya.OnHands(false);
		foreach (TorneVan.varMap v in tom.varList) v.value = 0;
		tom.Save();
		GameMgr.Inst.Save();
		LoadSlot(2);
		Play("wait 2");
		Assert.False(tasks.IsEnabled(0) || tasks.IsCompleted(0) || mya.IsOnHands());
		Assert.Equal(0, tom.getVarValue(1));
		Assert.False(InventoryMgr.Inst.HaveItem(2));
		Assert.True(GameObject.Find("Flower").GetComponent<Collider>().enabled);
		// The flower in slot 2 is neither picked up nor shrunk to zero scale.
		Assert.NotEqual(Vector3.zero, GameObject.Find("FlowerMesh").transform.localScale);
		LoadSlot(1);
		Play("wait 2");
		Assert.False(mya.IsOnHands());
		Assert.Equal(0, tom.getVarValue(1));
	}
}

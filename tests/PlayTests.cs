using System;
using UnityEngine;
using Xunit;

public class PlayTests : EngineTest
{
	static string Text(string label) { return Find<UILabel>(label).text; }
	static Vector3 PlayerPos { get { return KyaraController.Inst.transform.position; } }
	static void Near(float x, float z, Vector3 p) { Assert.True(Mathf.Abs(p.x - x) < 0.3f && Mathf.Abs(p.z - z) < 0.3f, p.ToString()); }

	static InterActObject Tom { get { return Find<InterActObject>("Tom"); } }
	static void Next(string wait) { Play("click 640 360", "wait " + wait); }
	static void TalkToTom(string wait) { Play("clickat -8 1 12", "wait " + wait); }

	static void ToChoices(int clicks)
	{
		TalkToTom("3.5");
		for (int i = 1; i < clicks; i++) Next("0.2");
		Next("1.5");
	}

	static string Scrapbook(string playerAt)
	{
		Play("clickat " + playerAt, "wait 1", "button scrapbook_btn");
		return Text("Scrapbooklabel");
	}

	// A ground click drops the marker; the player walks near and runs far, follows a held button and rests after a long run.
	[Fact]
	public void WalkDropsTheMarkerRunsFarWalksNearFollowsAHeldButtonAndCatchesBreath()
	{
		NewGame();
		Animator anim = KyaraController.Inst.GetComponent<Animator>();
		NavMeshAgent agent = KyaraController.Inst.GetComponent<NavMeshAgent>();
		Play("clickat 3 0 -4", "wait 0.2");
		Assert.Equal(1, anim.GetInteger("MoveMode"));
		Assert.NotNull(GameObject.Find("newmarker"));
		Play("wait 1");
		Near(3f, -4f, MarkerController.Inst.transform.position);
		Play("wait 2");
		Near(3f, -4f, PlayerPos);
		Assert.Null(GameObject.Find("newmarker"));

		Play("clickat -10 0 0", "wait 0.2");
		Assert.Equal(0, anim.GetInteger("MoveMode"));
		Play("wait 2");
		Near(-10f, 0f, PlayerPos);

		Play("hold -10 0 16 5");
		Assert.True(PlayerPos.z > 25f);
		Assert.True(agent.enabled);
		// The button stays down for 6.5 s more.
		for (int i = 0; i < 195; i++) Engine.Frame();
		float z = PlayerPos.z;
		Assert.False(agent.enabled);
		Assert.True(anim.GetBool("CatchBreath"));
		// A point 8 units away, clicked during the rest, is walked to once the rest ends.
		float x = PlayerPos.x;
		Play(FormattableString.Invariant($"clickat {x} 0 {z - 8f}"), "wait 3");
		Assert.True(agent.enabled);
		Assert.Equal(1, anim.GetInteger("MoveMode"));
		Assert.True(PlayerPos.z < z - 2f);
		// The stop to rest starts no idle variation: 10.5 s after the click, 10 s have not passed since the arrival.
		Play("wait 7.5");
		Assert.Equal(0, anim.GetInteger("RandomIdle"));
		// A held press on the player moves nobody.
		Play(FormattableString.Invariant($"hold {x} 1 {z - 8f} 2"));
		Near(x, z - 8f, PlayerPos);
		Assert.Null(GameObject.Find("newmarker"));
	}

	// Clicking Tom walks to his dialog point; his and Mya's lines typewrite page by page, a choice takes its branch, the dialog ends;
	// an exit choice left on its own is picked with C_4.
	[Fact]
	public void TalkWalksToTheDialogPointTypesPagesFollowsTheChoiceAndEnds()
	{
		NewGame();
		InterActObject ended = null;
		DialogMgr.exitdialogEvent += (start, iao, pos) => ended = iao;
		TalkToTom("3.5");
		Near(-8f, 10f, PlayerPos);
		Assert.Equal(InputMgr.InputState.InDialog, State);
		Assert.Equal("Tom", Text("LabelName"));
		Assert.StartsWith("Hello, l", Text("LabelSay"));
		Assert.NotEqual("Hello, little traveller! Welcome to our quiet", Text("LabelSay"));
		Play("wait 3");
		Assert.Equal("Hello, little traveller! Welcome to our quiet", Text("LabelSay"));
		Next("0.2");
		Assert.StartsWith("vil", Text("LabelSay"));
		Next("0.1");
		Assert.Equal("village by the sea. It is good to see a new face.", Text("LabelSay"));
		Next("1.5");
		Assert.Equal("How are you today?", Text("LabelC2"));
		Assert.Equal("Goodbye.", Text("LabelC4"));
		Play("button C_2", "wait 1.5");
		Assert.Equal("Mya", Text("LabelName"));
		Assert.StartsWith("How", Text("LabelSay"));
		Play("wait 2");
		Assert.Equal("How are you today, Tom?", Text("LabelSay"));
		Next("3");
		Next("2");
		Next("3");
		Assert.Equal("My mood is 5 out of five. Thank you for asking.", Text("LabelSay"));
		Next("1.5");
		Assert.False(DialogMgr.Active);
		Assert.Same(Tom, ended);
		Assert.Null(GameObject.Find("dialogPanel2"));
		Assert.Equal(InputMgr.InputState.Normal, State);
		Play("clickat -8 0 4", "wait 2");
		Near(-8f, 4f, PlayerPos);
		// After the chat and with the task on, only the exit is left: C_1 does nothing, C_4 ends the dialog.
		TaskMgr.inst.EnableTask(0);
		ToChoices(2);
		Assert.Equal("", Text("LabelC1"));
		Assert.Equal("Goodbye.", Text("LabelC4"));
		Play("button C_1", "wait 1.5");
		Assert.True(DialogMgr.Active);
		Play("button C_4", "wait 1.5");
		Assert.False(DialogMgr.Active);
	}

	// Clicking the player opens the inventory from the zoomed view: six items a page, arrows, descriptions, back to zoomed on close.
	[Fact]
	public void InventoryOpensOnThePlayerPagesSixItemsDescribesThemAndClosesToTheEarlierState()
	{
		NewGame();
		for (int i = 0; i < 8; i++) InventoryMgr.Inst.EnableItem(i);
		Play("scroll 1", "wait 1.5");
		Assert.Equal(InputMgr.InputState.Zoomed, State);
		Play("clickat 0 1 0", "wait 1");
		Assert.Equal(InputMgr.InputState.ShowInventory, State);
		Assert.NotNull(GameObject.Find("inventoryitem5"));
		Assert.Null(GameObject.Find("inventoryitem6"));
		Assert.Equal(new Vector3(-1000f, 0f, 0f), Find<Transform>("Inventoryarrowleft").localPosition);
		Assert.Equal(new Vector3(550f, 0f, 0f), Find<Transform>("Inventoryarrowright").localPosition);
		Play("button Inventoryarrowright", "wait 1");
		Assert.Null(GameObject.Find("inventoryitem5"));
		Assert.NotNull(GameObject.Find("inventoryitem7"));
		Assert.Null(GameObject.Find("inventoryitem8"));
		Assert.Equal(new Vector3(-550f, 0f, 0f), Find<Transform>("Inventoryarrowleft").localPosition);
		Assert.Equal(new Vector3(1000f, 0f, 0f), Find<Transform>("Inventoryarrowright").localPosition);
		Play("hover button7 on");
		Assert.Equal("A round sand dollar.", Text("Itemdescriptionlabel"));
		Play("hover button7 off", "button inventory_close_btn", "wait 1");
		Assert.Equal("", Text("Itemdescriptionlabel"));
		Assert.Equal(Vector3.zero, Find<Transform>("Inventory_Root").localScale);
		Assert.Equal(InputMgr.InputState.Zoomed, State);
		// With items 6 and 7 gone the second page is gone too; a notification shown and clicked away leaves the close button working.
		InventoryMgr.Inst.DisableItem(6);
		InventoryMgr.Inst.DisableItem(7);
		Play("clickat 0 1 0", "wait 1");
		Assert.NotNull(GameObject.Find("inventoryitem5"));
		UINotifications.Inst.DisplayNotification(1);
		Play("wait 6", "click 640 360", "wait 1", "button inventory_close_btn", "wait 1");
		Assert.Equal(InputMgr.InputState.Zoomed, State);
	}

	// The flower's dialog shrinks it, turns its collider off, adds item 2 and saves both.
	[Fact]
	public void PickupShrinksTheItemTurnsItsColliderOffAddsAndSavesIt()
	{
		NewGame();
		Play("clickat 4 0.5 6", "wait 3");
		Near(4f, 4f, PlayerPos);
		Assert.Equal("Mya", Text("LabelName"));
		Next("0.2");
		Assert.Equal("What a pretty flower. Tom will love it.", Text("LabelSay"));
		Next("3");
		Assert.Equal(Vector3.zero, Find<Transform>("FlowerMesh").localScale);
		Assert.False(Find<BoxCollider>("Flower").enabled);
		Assert.True(InventoryMgr.Inst.HaveItem(2));
		Assert.Equal(1, PlayerPrefs.GetInt("Save slot 1_Flower_pickup"));
		Assert.Equal(4, PlayerPrefs.GetInt("Save slot 1_inventory"));
		Assert.False(DialogMgr.Active);
	}

	// Tom's dialog enables task 0, the scrapbook lists it, a choice on it hides, and the flower completes it.
	[Fact]
	public void TaskEventsEnableAndCompleteTasksTheScrapbookListsOpenOnesAndChoicesFollowThem()
	{
		NewGame();
		ToChoices(4);
		Assert.Equal("Can I help you?", Text("LabelC1"));
		Play("button C_1", "wait 3");
		Next("2");
		Next("3");
		Assert.StartsWith("I lost my flower", Text("LabelSay"));
		Next("0.2");
		Next("1.5");
		Assert.True(TaskMgr.inst.IsEnabled(0));
		Assert.Equal("Bring Tom a flower.", Scrapbook("-8 1 10"));
		Play("button inventory_close_btn", "wait 1");
		ToChoices(2);
		Assert.Equal("How are you today?", Text("LabelC1"));
		Play("button C_4", "wait 1.5");
		InventoryMgr.Inst.EnableItem(2);
		TalkToTom("3.5");
		Assert.StartsWith("A flower for me?", Text("LabelSay"));
		Assert.True(TaskMgr.inst.IsCompleted(0));
		Assert.Equal(1, PlayerPrefs.GetInt("Save slot 1_tasksdone"));
		Next("0.2");
		Next("0.2");
		Next("0.2");
		Next("1.5");
		Assert.Equal("", Scrapbook("-8 1 10"));
	}

	// A dialog event fades the notification in, types it, holds it until a click, then the dialog goes on.
	[Fact]
	public void NotificationEventShowsTypesAndWaitsForAClickBeforeTheDialogGoesOn()
	{
		NewGame();
		ToChoices(4);
		Play("button C_1", "wait 1.8");
		Assert.Equal(InputMgr.InputState.Notification, State);
		Assert.StartsWith("The", Text("notificationlabel"));
		Assert.NotEqual("The sun climbs high. It is midday now.", Text("notificationlabel"));
		Play("wait 5");
		Assert.Equal("The sun climbs high. It is midday now.", Text("notificationlabel"));
		Assert.Equal(1f, Find<TweenAlpha>("notifications").value);
		Assert.Equal("", Text("LabelSay"));
		Next("1");
		Assert.Null(GameObject.Find("notifications"));
		Assert.Equal(InputMgr.InputState.InDialog, State);
		Play("wait 1");
		Assert.StartsWith("I lost", Text("LabelSay"));
		// One shown by key after it does not report its index.
		int shown = 1;
		UINotifications.NotificationFullyOpaqueEvent += n => shown = n;
		UINotifications.Inst.DisplayNotification("TOM_TASK");
		Play("wait 2");
		Assert.Equal(-1, shown);
	}

	// An event that cannot parse its number is skipped; the variable test then takes its false link.
	[Fact]
	public void ParseErrorInADialogEventIsSkippedAndTheVariableLogicTakesItsFalseBranch()
	{
		NewGame();
		Tom.getNodeFromId(20).string1 = "one";
		TalkToTom("5");
		Assert.Equal("You came back! This is visit number 0.", Text("LabelSay"));
		Assert.Equal(0, Tom.getVarValue(1));
		Next("1.5");
		Assert.Equal("Can I help you?", Text("LabelC1"));
	}

	// Keys missing from the localization show each script's marker text.
	[Fact]
	public void MissingLocalizationKeysShowMarkerTexts()
	{
		NewGame();
		InventoryMgr.Inst.EnableItem(4);
		TaskMgr.inst.EnableTask(3);
		Assert.Equal("INVALID KEY (3)", Scrapbook("0 1 0"));
		GameObject.Find("button4").name = "button20";
		Play("hover button20 on");
		Assert.Equal("INVALID KEY (20)", Text("Itemdescriptionlabel"));
		Play("button inventory_close_btn", "wait 1");
		Tom.getNodeFromId(22).string1 = "NO_HELLO";
		Tom.getNodeFromId(31).string1 = "NO_CHAT";
		Tom.getNodeFromId(53).string1 = "9";
		TalkToTom("5");
		Assert.Equal("NO_HELLO (INVALID KEY FIX THIS)", Text("LabelSay"));
		Next("1.5");
		Assert.Equal("NO_CHAT-INVALID KEY-", Text("LabelC2"));
		Play("button C_2", "wait 3");
		Next("3");
		Assert.Equal("INVALID INDEX", Text("notificationlabel"));
	}

	// A press on the ground released over Tom neither walks nor talks.
	[Fact]
	public void AClickReleasedOnAnotherLayerDoesNothing()
	{
		NewGame();
		Play("hold 3 0 -4 0.1");
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(-8f, 1f, 12f)));
		Play("wait 3");
		Near(0f, 0f, PlayerPos);
		Assert.Null(GameObject.Find("newmarker"));
		Assert.Equal(InputMgr.InputState.Normal, State);
	}

	// A stored variable without '#' is skipped and loading the slot goes on with Tom's valid entry and the objects after him.
	[Fact]
	public void LoadingASlotSkipsAStoredVariableWithoutHashAndLoadsTheRest()
	{
		PlayerPrefs.SetString("g_list", "Save slot 1");
		PlayerPrefs.SetString("Save slot 1_Tom_vALT", "7%1#3%");
		PlayerPrefs.SetInt("Save slot 1_inventory", 4);
		PlayerPrefs.SetInt("Save slot 1_Flower_pickup", 1);
		StartLevel();
		Play("button START_Loadgamebutton", "wait 1.2", "button Load_Playbutton", "wait 1.2", "button PMT_Confirmbutton", "wait 2");
		Assert.Equal("Save slot 1", GameMgr.Inst.gamename);
		Assert.Equal(3, Tom.getVarValue(1));
		Assert.True(InventoryMgr.Inst.HaveItem(2));
		Assert.False(Find<BoxCollider>("Flower").enabled);
	}
}

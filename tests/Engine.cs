using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine with PlayerPrefs in a temporary file. Tests that play the game
/// load the host's scenes as the host does and play them with the host's commands.
/// </summary>
public abstract class EngineTest : IDisposable
{
	readonly string _prefs = Path.GetTempFileName();

	protected EngineTest()
	{
		File.WriteAllText(_prefs, "");
		Engine.SetPrefsFile(_prefs);
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
		File.Delete(_prefs);
		// The game's static events outlive its objects, as in a running player; the next test starts as a new player would.
		foreach (Type t in typeof(GameMgr).Assembly.GetTypes())
			foreach (EventInfo e in t.GetEvents(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
				t.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
	}

	/// <summary>Runs host commands, as the host runs typed lines.</summary>
	protected static void Play(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c, TextWriter.Null);
	}

	/// <summary>The host's start: the splash scene, which hands over to the level with its start menu.</summary>
	protected static void StartLevel()
	{
		Scenes.Register();
		Engine.LoadScene(Scenes.Splash);
		Play("wait 14");
	}

	/// <summary>A new game from the start menu, through the intro, with the inventory closed again.</summary>
	protected static void NewGame()
	{
		StartLevel();
		Play("button START_Newgamebutton", "wait 1.2", "button PMT_Confirmbutton", "wait 9", "button inventory_close_btn", "wait 1");
	}

	protected static InputMgr.InputState State { get { return InputMgr.Inst.GetInputState(); } }

	protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine with PlayerPrefs in a temporary file.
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
	}

	/// <summary>Builds a scene from the given objects and loads it, as a scene load does.</summary>
	protected static void Load(Action build)
	{
		Engine.RegisterScene("test", build);
		Engine.LoadScene("test");
	}

	protected static void Run(float seconds)
	{
		for (int i = 0; i < Mathf.RoundToInt(seconds * 30f); i++) Engine.Frame();
	}
}

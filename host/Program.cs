using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The Unity player's part: loads the splash scene, runs the commands read from standard input or a file, and
// writes the PlayerPrefs at the end as the player does on quitting. The game's log goes to standard error.
public static class Program
{
	public static int Main(string[] args)
	{
		TextWriter screen = Console.Out;
		Console.SetOut(Console.Error);
		if (args.Length > 0 && !File.Exists(args[0]))
		{
			Console.Error.WriteLine("no such file: " + args[0]);
			return 1;
		}
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Engine.SetPrefsFile("game.prefs");
		Scenes.Register();
		Engine.LoadScene(Scenes.Splash);
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			if (args.Length > 0 && line.Trim() != "") screen.WriteLine("> " + line.Trim());
			if (!Commands.Run(line, screen)) break;
		}
		PlayerPrefs.Save();
		return 0;
	}
}

// The commands, one a line: world points are X Y Z, screen points pixels, times seconds (30 frames a second).
// hold and both keep the buttons down until the next command other than show.
public static class Commands
{
	// Runs one line; false when the game should stop.
	public static bool Run(string line, TextWriter output)
	{
		string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return true;
		if (a[0] == "quit") return false;
		if (a[0] == "show") { View.Show(output); return true; }
		if (Input.GetMouseButton(0) || Input.GetMouseButton(1)) Release();
		try
		{
			switch (a[0])
			{
				case "wait": Frames(F(a, 1)); break;
				case "click": Click(new Vector3(F(a, 1), F(a, 2), 0f)); break;
				case "clickat": Click(ScreenPoint(a)); break;
				case "hold":
					Input.SetMousePosition(ScreenPoint(a));
					Press(0, F(a, 4));
					break;
				case "both":
					Input.SetMouseButton(1, true);
					Press(0, F(a, 1));
					break;
				case "drag": Drag(F(a, 1), F(a, 2)); break;
				case "axis":
					Input.SetAxis(a[1], F(a, 2));
					Frames(F(a, 3));
					Input.SetAxis(a[1], 0f);
					Engine.Frame();
					break;
				case "scroll":
					Input.SetAxis("Mouse ScrollWheel", F(a, 1));
					Engine.Frame();
					Input.SetAxis("Mouse ScrollWheel", 0f);
					break;
				case "key":
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
					Input.SetKey(key, true);
					Engine.Frame();
					Input.SetKey(key, false);
					Engine.Frame();
					break;
				case "button": Send(a, "OnClick", null); break;
				case "hover":
					if (a[2] != "on" && a[2] != "off") throw new FormatException();
					Send(a, "OnHover", a[2] == "on");
					break;
				default: output.WriteLine("error: unknown command " + a[0]); break;
			}
		}
		catch (InvalidOperationException e) { output.WriteLine("error: " + e.Message); }
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
		{
			output.WriteLine("error: bad arguments: " + line.Trim());
		}
		return !Engine.QuitRequested;
	}

	static float F(string[] a, int i) { return float.Parse(a[i], CultureInfo.InvariantCulture); }

	static void Frames(float seconds)
	{
		for (int n = (int)Math.Round(seconds * 30f); n > 0 && !Engine.QuitRequested; n--) Engine.Frame();
	}

	static Vector3 ScreenPoint(string[] a)
	{
		Camera cam = Camera.main;
		if (cam == null) throw new InvalidOperationException("no camera");
		Vector3 p = cam.WorldToScreenPoint(new Vector3(F(a, 1), F(a, 2), F(a, 3)));
		if (p.z <= 0f) throw new InvalidOperationException("that point is behind the camera");
		return new Vector3(p.x, p.y, 0f);
	}

	static void Click(Vector3 p)
	{
		Input.SetMousePosition(p);
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Input.SetMouseButton(0, false);
		Engine.Frame();
	}

	static void Press(int button, float seconds)
	{
		Input.SetMouseButton(button, true);
		Frames(seconds);
	}

	static void Release()
	{
		Input.SetMouseButton(0, false);
		Input.SetMouseButton(1, false);
		Engine.Frame();
	}

	static void Drag(float dx, float seconds)
	{
		var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Input.SetMousePosition(start);
		Input.SetMouseButton(1, true);
		Engine.Frame();
		int n = Math.Max(1, (int)Math.Round(seconds * 30f));
		for (int i = 1; i <= n; i++)
		{
			Input.SetMousePosition(start + new Vector3(dx * i / n, 0f, 0f));
			Engine.Frame();
		}
		Input.SetMouseButton(1, false);
		Engine.Frame();
	}

	// NGUI's click or hover on an active object, as its camera sends them to the object under the mouse.
	static void Send(string[] a, string message, object value)
	{
		GameObject go = GameObject.Find(a[1]);
		if (go == null) throw new InvalidOperationException("no active object " + a[1]);
		if (value == null) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
	}
}

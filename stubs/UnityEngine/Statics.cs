// Stand-in for UnityEngine's static services (Time, Input, Debug, PlayerPrefs, Screen, QualitySettings, LayerMask,
// Resources, Application), its attributes and enums. Settings come from the game's ProjectSettings folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		static readonly bool[] buttons = new bool[3], lastButtons = new bool[3], downs = new bool[3], ups = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), downKeys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }
		public static void SetMousePosition(Vector3 p) { mousePosition = p; }
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++) { downs[i] = buttons[i] && !lastButtons[i]; ups[i] = !buttons[i] && lastButtons[i]; }
			downKeys.Clear();
			foreach (KeyCode k in keys) if (!lastKeys.Contains(k)) downKeys.Add(k);
		}

		internal static void EndFrame()
		{
			Array.Copy(buttons, lastButtons, 3);
			lastKeys.Clear();
			lastKeys.UnionWith(keys);
		}

		internal static void Clear()
		{
			Array.Clear(buttons, 0, 3); Array.Clear(lastButtons, 0, 3); Array.Clear(downs, 0, 3); Array.Clear(ups, 0, 3);
			keys.Clear(); downKeys.Clear(); lastKeys.Clear(); axes.Clear();
			mousePosition = Vector3.zero;
		}

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return downs[button]; }
		public static bool GetMouseButtonUp(int button) { return ups[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return downKeys.Contains(key); }

		public static float GetAxisRaw(string axisName)
		{
			float v;
			axes.TryGetValue(axisName, out v);
			if (axisName == "Horizontal") v += (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
			if (axisName == "Vertical") v += (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
			return axisName.StartsWith("Mouse") ? v : Mathf.Clamp(v, -1f, 1f);
		}

		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal static void ReadFile()
		{
			values.Clear();
			if (Engine.prefsFile == null || !File.Exists(Engine.prefsFile)) return;
			foreach (string line in File.ReadAllLines(Engine.prefsFile))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				values[key] = p[0] == "i" ? (object)int.Parse(v) : v;
			}
		}

		public static void Save()
		{
			if (Engine.prefsFile == null) return;
			var sb = new StringBuilder();
			foreach (var kv in values)
			{
				string type = kv.Value is int ? "i" : "s";
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.ToString())).Append('\n');
			}
			File.WriteAllText(Engine.prefsFile, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
			}
			return sb.ToString();
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		static readonly Resolution[] list = { Res(800, 600), Res(1024, 768), Res(1280, 720), Res(1920, 1080) };
		static Resolution current = Res(1280, 720);

		static Resolution Res(int w, int h) { return new Resolution { width = w, height = h }; }

		public static int width { get { return current.width; } }
		public static int height { get { return current.height; } }
		public static Resolution[] resolutions { get { return (Resolution[])list.Clone(); } }
		public static Resolution currentResolution { get { return current; } }
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			current = Res(width, height);
			fullScreen = fullscreen;
		}
	}

	static class ProjectSettings
	{
		internal static string[] Read(string file)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", file);
			return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
		}
	}

	public static class QualitySettings
	{
		static string[] _names;
		internal static int level = -1;

		public static string[] names { get { return _names ?? (_names = Array.FindAll(ProjectSettings.Read("Quality.txt"), n => n.Trim() != "")); } }
		public static int GetQualityLevel() { return level < 0 ? names.Length - 1 : level; }
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public struct LayerMask
	{
		static string[] layers;

		public static int NameToLayer(string layerName)
		{
			if (layers == null) layers = ProjectSettings.Read("Layers.txt");
			int i = Array.FindIndex(layers, l => l.Trim() == layerName);
			return i < 32 ? i : -1;
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var placeholder = (T)Activator.CreateInstance(typeof(T), true);
			placeholder.name = path;
			return placeholder;
		}
	}

	public static class Application
	{
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Engine.loading = new AsyncOperation { scene = levelName };
		}

		public static void Quit() { Engine.QuitRequested = true; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	public enum Space { World }
	public enum WrapMode { Clamp = 1 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum KeyCode
	{
		Escape = 27,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}
}

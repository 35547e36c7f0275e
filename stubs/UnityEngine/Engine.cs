// Stand-in for the Unity player's inner loop: scenes, the object lifecycle, the frame order and coroutines.
// Engine is the few entry points that the player keeps to itself; the host drives the game through them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Pending
		{
			public MonoBehaviour owner; public string name; public float time;
			public Pending(MonoBehaviour o, string n, float t) { owner = o; name = n; time = t; }
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool building;
		internal static AsyncOperation loading;
		internal static string prefsFile;

		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void SetPrefsFile(string path) { prefsFile = path; PlayerPrefs.ReadFile(); }

		public static void MakeTemplate(GameObject go) { go.template = true; }

		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			loading = null;
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parent == null) AwakeTree(g);
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear(); routines.Clear(); invokes.Clear(); pendingDestroy.Clear(); scenes.Clear();
			loading = null; building = false; QuitRequested = false;
			Time.time = 0f;
			Input.Clear();
			Screen.SetResolution(1280, 720, false);
			QualitySettings.level = -1;
			AudioListener.volume = 1f;
			PlayerPrefs.ReadFile();
		}

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.BeginFrame();
			foreach (Component c in Live())
				if (c.awoken && !c.started && !(c is Behaviour b && !b.enabled))
				{
					c.started = true;
					Call(c, "Start", false, null);
				}
			foreach (Component c in Live()) if (Enabled(c)) Call(c, "Update", false, null);
			ResumeRoutines(false);
			foreach (Pending p in invokes.ToArray())
				if (p.time <= Time.time)
				{
					invokes.Remove(p);
					if (p.owner) Call(p.owner, p.name, false, null);
				}
			foreach (Component c in Live()) if (Enabled(c)) Call(c, "LateUpdate", false, null);
			ResumeRoutines(true);
			// Trigger messages come after LateUpdate here; Unity sends them in its physics step,
			// before the frame's Update.
			Physics.StepTriggers();
			foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
			pendingDestroy.Clear();
			Input.EndFrame();
			if (loading != null && loading.allowSceneActivation)
			{
				string scene = loading.scene;
				loading.isDone = true;
				LoadScene(scene);
			}
		}

		static List<Component> Live()
		{
			var list = new List<Component>();
			foreach (GameObject g in objects)
				if (g.activeInHierarchy) list.AddRange(g.components);
			return list;
		}

		static bool Enabled(Component c) { return !c.destroyed && c.started && c.gameObject.activeInHierarchy && !(c is Behaviour b && !b.enabled); }

		internal static void AwakeTree(GameObject g)
		{
			if (building || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) Awake(c);
			foreach (Transform ch in g.transform.children.ToArray()) AwakeTree(ch.gameObject);
		}

		internal static void Awake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			Call(c, "Awake", false, null);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
				foreach (Component c in g.components.ToArray()) DestroyNow(c);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				objects.Remove(g);
				g.destroyed = true;
			}
			else if (o is Component c)
			{
				// Only OnDestroy is sent here; Unity sends OnDisable first to an enabled behaviour
				// on an active object.
				if (c.awoken) Call(c, "OnDestroy", false, null);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		internal static MethodInfo Find(Type type, string name, int argc)
		{
			if (methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argc) { found = m; break; }
				if (found != null) break;
			}
			return methods[(type, name, argc)] = found;
		}

		internal static bool Call(Component c, string name, bool hasValue, object value)
		{
			MethodInfo m = Find(c.GetType(), name, hasValue ? 1 : 0);
			if (m == null) return false;
			object result;
			try { result = m.Invoke(c, hasValue ? new[] { value } : null); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); return true; }
			// Any message that returns an IEnumerator is run as a coroutine here; Unity does this
			// for Start but not for Awake or Update.
			if (result is IEnumerator e2 && c is MonoBehaviour mb) StartRoutine(mb, e2, null);
			return true;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, name = name };
			routines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopRoutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in routines.ToArray())
				if (co.owner == owner && (name == null || co.name == name)) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			routines.Remove(co);
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
			if (co.done) return;
			if (!more)
			{
				Finish(co);
				foreach (Coroutine parent in routines.ToArray())
					if (parent.waiting == co) { parent.waiting = null; Step(parent); }
				return;
			}
			co.waiting = co.routine.Current;
			co.frame = Time.frameCount;
			if (co.waiting is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
		}

		static void ResumeRoutines(bool endOfFrame)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
				object w = co.waiting;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || co.frame == Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= co.resumeAt - 1e-4f;
				else if (w is Coroutine nested) ready = nested.done;
				else if (w is AsyncOperation op) ready = op.isDone;
				else ready = true;
				if (ready) Step(co);
			}
		}
	}
}

/*
 * Writes one line per thing the current scene would show or play: screen, UI labels and textures,
 * the player, the main camera, drawn objects, particles, lights, sky, extra viewports and sounds.
 * Each section scans every object of one type and keeps only what is enabled and, for UI, visible.
 * All numbers pass through N, so output stays stable between runs. heard outlives each call, so
 * every one-shot sound is printed once only.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// The renderer's stand-in: what a player would see and hear now, one thing a line.
public static class View
{
	// How many of each source's one-shot sounds were already reported.
	static readonly Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();

	public static void Show(TextWriter o)
	{
		o.WriteLine("screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : ""));
		foreach (UILabel l in All<UILabel>())
		{
			// The label's own alpha times the TweenAlpha values above it; below 0.995 the alpha is
			// printed, e.g. "(alpha 0.5)".
			float a = Alpha(l, l.alpha);
			if (l.enabled && l.text != "" && Visible(l, a))
				o.WriteLine("label " + l.name + ": " + l.text.Replace("\n", " | ") + (a < 0.995f ? " (alpha " + N(a) + ")" : "") + Scroll(l));
		}
		foreach (UITexture t in All<UITexture>())
			if (t.enabled && Visible(t, Alpha(t, t.alpha))) o.WriteLine("texture " + t.name + " alpha " + N(Alpha(t, t.alpha)));
		foreach (GUITexture g in All<GUITexture>())
			if (g.enabled) o.WriteLine("texture " + g.name + " alpha " + N(g.color.a));
		KyaraController k = KyaraController.Inst;
		if (k != null && k.gameObject.activeInHierarchy) o.WriteLine("player " + P(k.transform.position) + " " + Pose(k));
		Camera cam = Camera.main;
		if (cam != null) o.WriteLine("camera " + P(cam.transform.position) + " facing " + A(cam.transform.eulerAngles.x) + " " + A(cam.transform.eulerAngles.y));
		foreach (Renderer r in All<Renderer>())
		{
			// Particle renderers get their own section, and an object scaled to zero on x counts
			// as hidden.
			if (!r.enabled || r.GetComponent<ParticleSystem>() != null || Mathf.Abs(r.transform.lossyScale.x) < 0.001f) continue;
			string s = "object " + r.name + " " + (r.sharedMaterial != null ? r.sharedMaterial.name : "-") + " at " + P(r.transform.position);
			float yaw = r.transform.eulerAngles.y;
			// Yaw is printed only when it does not round to 0, e.g. the NPCs built turned 180.
			if (A(yaw) != "0") s += " turned " + A(yaw);
			for (Transform t = r.transform; t != null; t = t.parent)
			{
				Animator an = t.GetComponent<Animator>();
				if (an != null && an.currentState != null) { s += " playing " + an.currentState; break; }
			}
			o.WriteLine(s);
		}
		foreach (ParticleSystem p in All<ParticleSystem>())
			if (p.enableEmission) o.WriteLine("particles " + p.name + " " + C(p.renderer != null && p.renderer.sharedMaterial != null ? p.renderer.sharedMaterial.color : Color.white));
		foreach (Light l in All<Light>())
			if (l.enabled) o.WriteLine("light " + l.name + " " + C(l.color) + ((l.cullingMask & 1 << LayerMask.NameToLayer("Player")) == 0 ? " not on the player" : ""));
		if (RenderSettings.skybox != null) o.WriteLine("sky " + RenderSettings.skybox.name + " fog " + C(RenderSettings.fogColor));
		foreach (Camera c in All<Camera>())
		{
			Rect v = c.rect;
			if (c.enabled && c != cam && (v.x != 0f || v.y != 0f || v.width != 1f || v.height != 1f))
				o.WriteLine("view " + c.name + " (" + N(v.x) + ", " + N(v.y) + ", " + N(v.width) + ", " + N(v.height) + ")");
		}
		foreach (AudioSource a in All<AudioSource>())
		{
			if (a.isPlaying) o.WriteLine("sound " + a.name + " " + a.clip.name + " volume " + N(a.volume * AudioListener.volume));
			// A new source leaves n at 0; skipping n prints only one-shots added since the last
			// Show, and Distinct folds repeats of the same clip.
			heard.TryGetValue(a, out int n);
			foreach (AudioClip c in a.oneShots.Skip(n).Distinct()) o.WriteLine("sound " + a.name + " " + c.name + " once");
			heard[a] = a.oneShots.Count;
		}
	}

	static T[] All<T>() where T : Object { return (T[])Object.FindObjectsOfType(typeof(T)); }

	static string Pose(KyaraController k)
	{
		Animator a = k.GetComponent<Animator>();
		// A disabled agent wins over the animator values, so the checks must run in this order.
		if (!k.GetComponent<NavMeshAgent>().enabled) return "catching breath";
		if (a.GetFloat("VelX") < 0.01f) return "standing";
		int mode = a.GetInteger("MoveMode");
		return mode == 0 ? "running" : mode == 1 ? "walking" : "walking on hands";
	}

	// A widget's alpha times that of the panels above it (a TweenAlpha on a parent fades the whole panel).
	static float Alpha(Component c, float alpha)
	{
		for (Transform t = c.transform.parent; t != null; t = t.parent)
		{
			TweenAlpha ta = t.GetComponent<TweenAlpha>();
			if (ta != null) alpha *= ta.value;
		}
		return alpha;
	}

	// Not faded out, not scaled to nothing, and inside the screen when it sits under a UI camera (whose units are pixels).
	static bool Visible(Component c, float alpha)
	{
		if (alpha < 0.01f || Mathf.Abs(c.transform.lossyScale.x) < 0.001f) return false;
		for (Transform t = c.transform.parent; t != null; t = t.parent)
		{
			if (t.GetComponent<Camera>() == null) continue;
			Vector3 d = c.transform.position - t.position;
			// Only the first camera above decides; at 1280 by 720 a widget counts when within 640
			// across and 360 up or down of it.
			return Mathf.Abs(d.x) <= Screen.width / 2f && Mathf.Abs(d.y) <= Screen.height / 2f;
		}
		return true;
	}

	static string Scroll(Component c)
	{
		for (Transform t = c.transform; t != null; t = t.parent)
			if (t.GetComponent<SpringPosition>() != null) return " (scrolled " + N(t.localPosition.y) + ")";
		return "";
	}

	/// <summary>
	/// Rounds to two decimals; adding 0 turns -0 into 0, and "0.##" drops trailing zeros, so 2.50
	/// prints 2.5.
	/// </summary>
	static string N(float v) { return (Mathf.Round(v * 100f) / 100f + 0f).ToString("0.##", CultureInfo.InvariantCulture); }
	/// <summary>
	/// Whole degrees wrapped into 0 to 360: -90 prints 270, and 359.6 rounds to 360, which wraps to
	/// 0.
	/// </summary>
	static string A(float angle) { return N(Mathf.Repeat(Mathf.Round(angle), 360f)); }
	static string P(Vector3 v) { return "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")"; }
	static string C(Color c) { return "(" + N(c.r) + ", " + N(c.g) + ", " + N(c.b) + ")"; }
}

// Stand-in for the GoKit tween library: Go ticks its tweens once a frame from a "GoKit runner"
// object (made again when a scene load has destroyed it); a GoTween eases a Transform's uniform
// local scale and/or world position from the values it finds on its first update, with
// iterations (-1: endless; PingPong runs every other one backwards), then calls onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType { Linear, QuadIn, QuadOut, SineInOut, BackIn, BackOut }

public enum GoLoopType { RestartFromBeginning, PingPong }

public static class Go
{
	static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
	static GoRunner runner;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (runner == null) runner = new GameObject("GoKit runner").AddComponent<GoRunner>();
		if (!tweens.Contains(tween)) tweens.Add(tween);
	}

	public static bool removeTween(AbstractGoTween tween)
	{
		return tween != null && tweens.Remove(tween);
	}

	internal static void Tick(float dt)
	{
		foreach (AbstractGoTween t in tweens.ToArray())
			if (tweens.Contains(t)) t.Step(dt);
	}
}

internal class GoRunner : MonoBehaviour
{
	void Update() { Go.Tick(Time.deltaTime); }
}

public abstract class AbstractGoTween
{
	internal abstract void Step(float dt);
}

public class GoTweenConfig
{
	internal GoEaseType easeType;
	internal int iterations = 1;
	internal GoLoopType loopType;
	internal Action<AbstractGoTween> complete;
	internal float? scaleEnd;
	internal Vector3? positionEnd;

	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }

	public GoTweenConfig scale(float endValue)
	{
		scaleEnd = endValue;
		return this;
	}

	/// <summary>
	/// isRelative is ignored here, so the tween always ends at endValue in world space, while GoKit
	/// adds a relative end value to the start position.
	/// </summary>
	public GoTweenConfig position(Vector3 endValue, bool isRelative)
	{
		positionEnd = endValue;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { complete = onComplete; return this; }

	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}
}

public class GoTween : AbstractGoTween
{
	readonly Transform target;
	readonly float duration;
	readonly GoTweenConfig config;
	float elapsed;
	bool started;
	Vector3 scaleFrom, scaleTo, posFrom, posTo;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		// GoKit tweens named properties of any object; here a target that is not a Transform
		// becomes null and the tween removes itself on its first step.
		this.target = target as Transform;
		this.duration = duration;
		this.config = config;
	}

	internal override void Step(float dt)
	{
		if (target == null) { Go.removeTween(this); return; }
		if (!started)
		{
			started = true;
			scaleFrom = target.localScale;
			posFrom = target.position;
			if (config.scaleEnd.HasValue)
				scaleTo = Vector3.one * config.scaleEnd.Value;
			if (config.positionEnd.HasValue)
				posTo = config.positionEnd.Value;
		}
		elapsed += dt;
		int n = config.iterations;
		bool done = duration <= 0f || (n >= 0 && elapsed >= duration * n);
		int i;
		float t;
		if (done) { i = Math.Max(n - 1, 0); t = 1f; }
		else { i = (int)(elapsed / duration); t = elapsed / duration - i; }
		if (config.loopType == GoLoopType.PingPong && i % 2 == 1) t = 1f - t;
		float e = Ease(config.easeType, t);
		if (config.scaleEnd.HasValue) target.localScale = scaleFrom + (scaleTo - scaleFrom) * e;
		if (config.positionEnd.HasValue) target.position = posFrom + (posTo - posFrom) * e;
		if (!done) return;
		Go.removeTween(this);
		if (config.complete != null) config.complete(this);
	}

	static float Ease(GoEaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return t * (2f - t);
			case GoEaseType.SineInOut: return 0.5f * (1f - (float)Math.Cos(Math.PI * t));
			case GoEaseType.BackIn: return t * t * ((s + 1f) * t - s);
			case GoEaseType.BackOut: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
			default: return t;
		}
	}
}

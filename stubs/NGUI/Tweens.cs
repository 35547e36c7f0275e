// Stand-in for NGUI's tweens: a played tween moves its factor toward 1 (forward) or 0 (reverse)
// by Time.deltaTime / duration each frame and applies Lerp(from, to, factor); it is enabled while
// playing and disables itself at the end. A tween does nothing until played (the host sets from,
// to and duration as the inspector would). Also UIPlayTween and SpringPosition.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float factor;
	AnimationOrTween.Direction direction = AnimationOrTween.Direction.Toggle;

	public void Play(bool forward)
	{
		direction = forward ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse;
		enabled = true;
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	void Start() { if (direction == AnimationOrTween.Direction.Toggle) enabled = false; }

	void Update()
	{
		factor = Mathf.Clamp01(factor + (int)direction * (duration > 0f ? Time.deltaTime / duration : 1f));
		Apply(factor);
		if (factor == (direction == AnimationOrTween.Direction.Forward ? 1f : 0f)) enabled = false;
	}

	protected abstract void Apply(float f);
}

// Drives the alpha of the UITexture and UILabel on the same object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float current = 1f;

	public float value
	{
		get { return current; }
		set
		{
			current = value;
			UITexture t = GetComponent<UITexture>();
			if (t != null) t.alpha = value;
			UILabel l = GetComponent<UILabel>();
			if (l != null) l.alpha = value;
		}
	}

	protected override void Apply(float f) { value = Mathf.Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void Apply(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void Apply(float f) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, f)); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	protected override void Apply(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class UIPlayTween : MonoBehaviour
{
	public void Play(bool forward)
	{
		foreach (UITweener t in GetComponents<UITweener>()) t.Play(forward);
	}
}

// Eases the local position toward the target, closing 1 - e^(-strength * dt) of the gap each
// frame; snaps and disables itself once within 0.001.
public class SpringPosition : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Transform t = transform;
		t.localPosition = Vector3.Lerp(t.localPosition, target, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
		if ((t.localPosition - target).sqrMagnitude < 1e-6f)
		{
			t.localPosition = target;
			enabled = false;
		}
	}
}

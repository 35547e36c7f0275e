using UnityEngine;
using System.Collections;

/// <summary>
/// Sits beside an NPC's InterActObject and plays its dialog animations on the Animator. Entering a
/// dialog plays the talk transition and, after TalkTransitionTime, tells DialogMgr it may begin.
/// </summary>
[RequireComponent(typeof(Animator))]
public class NPCAnimation : MonoBehaviour
{
	public static event System.Action ReadyToStartDialogEvent;

	public string TalkTransitionState = "talk";
	public string IdleState = "idle";
	public float TalkTransitionTime = 0.5f;

	private Animator _anim;
	private InterActObject _iao;

	void Awake()
	{
		_anim = GetComponent<Animator>();
		_iao = GetComponent<InterActObject>();
		_iao.NpcDialogTransitionEvent += OnDialogTransition;
		_iao.NpcPlayClipEvent += OnPlayClip;
	}

	void OnDestroy()
	{
		_iao.NpcDialogTransitionEvent -= OnDialogTransition;
		_iao.NpcPlayClipEvent -= OnPlayClip;
	}

	void OnDialogTransition(bool intoDialog)
	{
		StopAllCoroutines();
		if (intoDialog) {
			_anim.Play(TalkTransitionState);
			StartCoroutine(WaitForTransition());
		}
		else {
			_anim.Play(IdleState);
		}
	}

	void OnPlayClip(string state)
	{
		_anim.Play(state);
	}

	IEnumerator WaitForTransition()
	{
		yield return new WaitForSeconds(TalkTransitionTime);
		if (ReadyToStartDialogEvent != null) {
			ReadyToStartDialogEvent();
		}
	}
}

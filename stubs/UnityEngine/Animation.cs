// Stand-in for UnityEngine's Animation, AnimationClip, AnimationState and Animator: clips with lengths played on the game clock, and stored Animator parameters.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float length => clip.length;
	}

	public class Animation : Behaviour
	{
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		AnimationClip _clip;
		AnimationState _playing;
		float _start;

		// The default clip; setting it also adds it under its own name.
		public AnimationClip clip
		{
			get => _clip;
			set
			{
				_clip = value;
				if (value != null && !_states.ContainsKey(value.name)) AddClip(value, value.name);
			}
		}

		public AnimationState this[string name] => _states.TryGetValue(name, out AnimationState s) ? s : null;

		public void AddClip(AnimationClip clip, string newName) => _states[newName] = new AnimationState { name = newName, clip = clip };

		public AnimationClip GetClip(string name) => this[name]?.clip;

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			_playing = s;
			_start = Time.time;
			return true;
		}

		public void Rewind(string name)
		{
			if (_playing != null && _playing.name == name) _start = Time.time;
		}

		public void Stop() => _playing = null;

		/// <summary>
		/// isPlaying turns false one clip length after Play whatever the wrapMode, unlike Unity,
		/// where a looping clip plays until it is stopped.
		/// </summary>
		public bool isPlaying => _playing != null && Time.time - _start < _playing.length;

		public bool IsPlaying(string name) => isPlaying && _playing.name == name;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

		// The state last started with Play (stand-in: lets the host and tests see what plays).
		public string currentState { get; private set; }

		public void Play(string stateName) => currentState = stateName;
		public void SetInteger(string name, int value) => _parameters[name] = value;
		public void SetFloat(string name, float value) => _parameters[name] = value;
		public void SetBool(string name, bool value) => _parameters[name] = value;
		/// <summary>
		/// The trigger stays true here until it is set again, unlike Unity, where a transition that
		/// uses a trigger resets it.
		/// </summary>
		public void SetTrigger(string name) => _parameters[name] = true;
		public int GetInteger(string name) => _parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
		public float GetFloat(string name) => _parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
		public bool GetBool(string name) => _parameters.TryGetValue(name, out object v) && v is bool b && b;
	}
}

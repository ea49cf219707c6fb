// Stand-in for Unity's legacy animation (UnityEngine): Animation, AnimationState, AnimationClip, WrapMode,
// AnimationCullingType, QueueMode. Each Animation keeps its clips' states (playing, time, weight, layer,
// wrap mode). Time advances when the host calls Animation.StepAll(deltaTime) once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Loop = 2, ClampForever = 8 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
	public enum QueueMode { CompleteOthers = 0 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }
		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
	}

	public sealed class Animation : Behaviour
	{
		static readonly List<Animation> all = new List<Animation>();
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly List<string> queued = new List<string>();

		internal override void OnAdded() { all.Add(this); }
		internal override void OnDestroyed() { all.Remove(this); base.OnDestroyed(); }
		internal override Component CloneComponent()
		{
			Animation a = new Animation();
			a.clip = clip; a.playAutomatically = playAutomatically; a.cullingType = cullingType; a.wrapMode = wrapMode;
			foreach (AnimationState s in states) a.AddClip(s.clip, s.name);
			all.Add(a);
			return a;
		}

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public AnimationCullingType cullingType { get; set; }
		public WrapMode wrapMode { get; set; }
		/// <summary>The state of a clip by name, or null when it has no such clip.</summary>
		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public void AddClip(AnimationClip c, string name)
		{
			states.RemoveAll(s => s.name == name);
			states.Add(new AnimationState(c, name));
			if (clip == null) clip = c;
		}
		bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool Play(string name)
		{
			AnimationState st = this[name];
			if (st == null) return false;
			foreach (AnimationState s in states) if (s != st && s.layer == st.layer) { s.enabled = false; s.weight = 0f; }
			if (!st.enabled) st.time = 0f;
			st.enabled = true; st.weight = 1f;
			return true;
		}
		/// <summary>
		/// In this stub, fadeLength is ignored and the switch happens at once through Play, unlike
		/// Unity, which fades the other animations out over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		/// <summary>
		/// In this stub, the weight jumps straight to targetWeight and fadeLength is ignored,
		/// unlike Unity, which blends toward it over fadeLength seconds.
		/// </summary>
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			AnimationState st = this[name];
			if (st == null) return;
			if (!st.enabled) st.time = 0f;
			st.enabled = true; st.weight = targetWeight;
		}
		/// <summary>
		/// In this stub, mode is ignored and the clip's own state is returned, unlike Unity, which
		/// returns a new queued copy of the state.
		/// </summary>
		public AnimationState PlayQueued(string name, QueueMode mode)
		{
			AnimationState st = this[name];
			if (st == null) return null;
			if (!isPlaying) Play(name); else queued.Add(name);
			return st;
		}
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } queued.Clear(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }

		void Step(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt;
				WrapMode m = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (s.time < s.length || m == WrapMode.Loop || m == WrapMode.ClampForever) continue;
				s.enabled = false; s.time = 0f;
			}
			if (!isPlaying && queued.Count > 0) { string n = queued[0]; queued.RemoveAt(0); Play(n); }
		}
		/// <summary>Host: advance every playing animation of live, active objects by deltaTime seconds.</summary>
		public static void StepAll(float deltaTime)
		{
			foreach (Animation a in all.ToArray()) if (a.enabled && a.gameObject.activeInHierarchy) a.Step(deltaTime);
		}
	}
}

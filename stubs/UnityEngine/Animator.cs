// Stand-in written for this project: the engine's Animator, playing clips that the host gives as data, with animation events and StateMachineBehaviour callbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClipData
	{
		public string name;
		public float length;
		public List<(float time, string function, string stringParameter)> events = new List<(float time, string function, string stringParameter)>();
		public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
		public string next;
		/// <summary>
		/// Paths of the renderers that the clip turns on; the other states turn them off, as write defaults do.
		/// </summary>
		public string[] shows = new string[0];
		internal AnimationClip clip;
	}

	public class AnimationClip : Object
	{
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	sealed class AnimatorClipSet : Object
	{
		internal Animator owner;
		internal AnimationClipData defaultClip;
		internal readonly Dictionary<string, AnimationClipData> byTrigger = new Dictionary<string, AnimationClipData>();
		internal readonly Dictionary<string, (string parameter, AnimationClipData clip)> byTriggerWhen = new Dictionary<string, (string parameter, AnimationClipData clip)>();
		internal readonly List<AnimationClipData> others = new List<AnimationClipData>();

		internal IEnumerable<AnimationClipData> all => new[] { defaultClip }.Concat(byTrigger.Values).Concat(byTriggerWhen.Values.Select(w => w.clip)).Concat(others).Where(c => c != null);
	}

	public class Animator : Behaviour
	{
		static readonly List<Animator> animators = new List<Animator>();

		[SerializeField]
		AnimatorClipSet clips;
		readonly List<string> triggers = new List<string>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<AnimationClipData, StateMachineBehaviour[]> behaviourCopies = new Dictionary<AnimationClipData, StateMachineBehaviour[]>();
		AnimationClipData current;
		float time;
		int cycles;
		bool fresh;

		static Animator()
		{
			Engine.systems.Add(TickAll);
		}

		public Animator()
		{
			animators.Add(this);
		}

		public float speed { get; set; } = 1f;

		/// <summary>
		/// Unity's Animator has no defaultClip, SetTriggerClip or AddClip; there states and
		/// transitions come from an AnimatorController asset, while here the host hands over clips
		/// as data and maps trigger names to them directly.
		/// </summary>
		public AnimationClipData defaultClip
		{
			get { return clips?.defaultClip; }
			set { Clips().defaultClip = value; }
		}

		public void SetTriggerClip(string trigger, AnimationClipData clip)
		{
			Clips().byTrigger[trigger] = clip;
		}

		/// <summary>
		/// The clip the trigger starts while the bool parameter is true.
		/// </summary>
		public void SetTriggerClip(string trigger, string whenBool, AnimationClipData clip)
		{
			Clips().byTriggerWhen[trigger] = (whenBool, clip);
		}

		public void AddClip(AnimationClipData clip)
		{
			Clips().others.Add(clip);
		}

		AnimatorClipSet Clips()
		{
			if (clips != null && clips.owner == this) return clips;
			var copy = new AnimatorClipSet { owner = this };
			if (clips != null)
			{
				copy.defaultClip = clips.defaultClip;
				foreach (var pair in clips.byTrigger) copy.byTrigger[pair.Key] = pair.Value;
				foreach (var pair in clips.byTriggerWhen) copy.byTriggerWhen[pair.Key] = pair.Value;
				copy.others.AddRange(clips.others);
			}
			return clips = copy;
		}

		public void SetTrigger(string name)
		{
			if (!triggers.Contains(name)) triggers.Add(name);
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (current == null || layerIndex != 0) return new AnimatorClipInfo[0];
			current.clip = current.clip ?? new AnimationClip { name = current.name };
			return new[] { new AnimatorClipInfo { clip = current.clip } };
		}

		static void TickAll()
		{
			animators.RemoveAll(a => a.destroyed);
			foreach (var animator in animators.ToList())
			{
				if (!animator.destroyed && animator.isActiveAndEnabled) animator.Tick(Time.deltaTime);
			}
		}

		void Tick(float deltaTime)
		{
			var start = TakeRequestedClip();
			if (start != null) Enter(start);
			else if (current == null && defaultClip != null) Enter(defaultClip);
			var remaining = Math.Max(0f, deltaTime * speed);
			for (var guard = 0; current != null && guard < 100; guard++)
			{
				var clip = current;
				var to = time + remaining;
				var ends = to >= clip.length;
				if (!FireEvents(clip, time, ends ? clip.length : to)) return;
				if (!ends)
				{
					time = to;
					Callback(clip, (b, info) => b.OnStateUpdate(this, info, 0));
					return;
				}
				remaining = to - Math.Max(clip.length, 0f);
				time = Math.Max(clip.length, 0f);
				var next = Find(clip.next) ?? defaultClip;
				if (next == clip)
				{
					if (clip.length <= 0f)
					{
						Callback(clip, (b, info) => b.OnStateUpdate(this, info, 0));
						return;
					}
					cycles++;
					time = 0f;
					fresh = true;
					continue;
				}
				Callback(clip, (b, info) => b.OnStateUpdate(this, info, 0));
				if (current != clip || destroyed) return;
				Enter(next);
			}
		}

		AnimationClipData TakeRequestedClip()
		{
			var trigger = triggers.FirstOrDefault(t => clips != null && clips.byTrigger.ContainsKey(t));
			if (trigger == null) return null;
			triggers.Remove(trigger);
			return clips.byTriggerWhen.TryGetValue(trigger, out var when) && bools.TryGetValue(when.parameter, out var on) && on ? when.clip : clips.byTrigger[trigger];
		}

		AnimationClipData Find(string clipName)
		{
			return clipName == null || clips == null ? null : clips.all.FirstOrDefault(c => c.name == clipName);
		}

		void Enter(AnimationClipData clip)
		{
			if (current != null) Callback(current, (b, info) => b.OnStateExit(this, info, 0));
			current = clip;
			foreach (var path in clips.all.SelectMany(c => c.shows).Distinct())
			{
				var renderer = transform.Find(path)?.GetComponent<Renderer>();
				if (renderer != null) renderer.enabled = clip != null && clip.shows.Contains(path);
			}
			time = 0f;
			cycles = 0;
			fresh = true;
			if (clip != null) Callback(clip, (b, info) => b.OnStateEnter(this, info, 0));
		}

		bool FireEvents(AnimationClipData clip, float from, float to)
		{
			var inclusive = fresh;
			fresh = false;
			if (clip.events == null) return true;
			foreach (var e in clip.events.OrderBy(e => e.time).ToList())
			{
				if ((inclusive ? e.time < from : e.time <= from) || e.time > to) continue;
				gameObject.SendMessage(e.function, e.stringParameter, SendMessageOptions.DontRequireReceiver);
				if (destroyed || !isActiveAndEnabled || current != clip) return false;
			}
			return true;
		}

		void Callback(AnimationClipData clip, Action<StateMachineBehaviour, AnimatorStateInfo> call)
		{
			if (clip.behaviours == null || clip.behaviours.Length == 0) return;
			if (!behaviourCopies.TryGetValue(clip, out var copies))
			{
				copies = clip.behaviours.Where(b => b != null).Select(b => Instantiate(b)).ToArray();
				behaviourCopies[clip] = copies;
			}
			var info = new AnimatorStateInfo { normalizedTime = clip.length > 0f ? cycles + time / clip.length : 1f };
			foreach (var behaviour in copies)
			{
				try
				{
					call(behaviour, info);
				}
				catch (Exception e)
				{
					Debug.LogException(e, this);
				}
			}
		}
	}
}

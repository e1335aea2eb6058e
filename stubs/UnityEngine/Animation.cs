// Stand-in for the Unity engine: Animator, Animation and the animation value types. No animation
// clip exists here (they are engine assets), so a state counts as finished at once: the state info
// reports normalizedTime 1, and the current clip is a blank AnimationClip of length 0 with no events.
// The legacy Animation component plays nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<int, AnimationClip> m_clips = new Dictionary<int, AnimationClip>();
		int m_stateHash;

		public float speed { get; set; } = 1f;

		/// <summary>Goes to the state (0 keeps the current one); whatever time is asked, a state of length 0 is at its end.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			if (stateNameHash != 0) m_stateHash = stateNameHash;
		}
		public void Stop() { }
		public void Update(float deltaTime) { }
		public void ForceStateNormalizedTime(float normalizedTime) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(m_stateHash, 1f);
		}

		/// <summary>One blank clip (length 0, no events) for the current state.</summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip clip;
			if (!m_clips.TryGetValue(m_stateHash, out clip))
			{
				clip = new AnimationClip { name = "" };
				m_clips[m_stateHash] = clip;
			}
			return new[] { new AnimatorClipInfo(clip) };
		}
	}

	public struct AnimatorStateInfo
	{
		readonly int m_hash;
		readonly float m_normalizedTime;
		internal AnimatorStateInfo(int hash, float normalizedTime)
		{
			m_hash = hash;
			m_normalizedTime = normalizedTime;
		}
		public int fullPathHash { get { return m_hash; } }
		public int shortNameHash { get { return m_hash; } }
		public float normalizedTime { get { return m_normalizedTime; } }
	}

	public struct AnimatorClipInfo
	{
		readonly AnimationClip m_clip;
		internal AnimatorClipInfo(AnimationClip clip)
		{
			m_clip = clip;
		}
		public AnimationClip clip { get { return m_clip; } }
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public AnimationEvent[] events
		{
			get { return m_events.ToArray(); }
			set
			{
				m_events.Clear();
				if (value != null) m_events.AddRange(value);
			}
		}
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; } = "";
		public string stringParameter { get; set; } = "";
	}

	/// <summary>The legacy animation component (the code only turns it on); it plays nothing.</summary>
	public class Animation : Behaviour
	{
	}
}

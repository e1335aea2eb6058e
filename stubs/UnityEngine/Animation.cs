// Stand-in for the Unity engine: Animator, Animation and the animation value types. No animation
// clip exists here (they are engine assets), so a state counts as finished at once: the state info
// reports normalizedTime 1 and length 0, IsName is true for the state last played, and the current
// clip is a blank AnimationClip of length 0 with no events. The legacy Animation component plays nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
		readonly Dictionary<int, AnimationClip> m_clips = new Dictionary<int, AnimationClip>();
		string m_stateName;
		int m_stateHash;

		public float speed { get; set; } = 1f;

		/// <summary>The hash Unity gives a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			int hash = (int)~crc;
			lock (s_names) s_names[hash] = name;
			return hash;
		}

		/// <summary>The name of the state last played ("" before any), for the host's log and tests.</summary>
		public string currentStateName { get { return m_stateName ?? ""; } }

		public void Play(string stateName) { Play(StringToHash(StateOnly(stateName)), -1, float.NegativeInfinity); }
		/// <summary>Goes to the state (0 keeps the current one); whatever time is asked, a state of length 0 is at its end.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			if (stateNameHash != 0) m_stateHash = stateNameHash;
			lock (s_names) s_names.TryGetValue(m_stateHash, out m_stateName);
		}
		public void Stop() { }
		public void Update(float deltaTime) { }
		public void ForceStateNormalizedTime(float normalizedTime) { }

		static string StateOnly(string name)
		{
			int dot = name == null ? -1 : name.LastIndexOf('.');
			return dot < 0 ? name : name.Substring(dot + 1);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(m_stateHash, 1f, speed);
		}

		/// <summary>One blank clip (length 0, no events) for the current state.</summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip clip;
			if (!m_clips.TryGetValue(m_stateHash, out clip))
			{
				clip = new AnimationClip { name = m_stateName ?? "" };
				m_clips[m_stateHash] = clip;
			}
			return new[] { new AnimatorClipInfo(clip, 1f) };
		}
	}

	public struct AnimatorStateInfo
	{
		readonly int m_hash;
		readonly float m_normalizedTime;
		readonly float m_speed;
		internal AnimatorStateInfo(int hash, float normalizedTime, float speed)
		{
			m_hash = hash;
			m_normalizedTime = normalizedTime;
			m_speed = speed;
		}
		public int fullPathHash { get { return m_hash; } }
		public int shortNameHash { get { return m_hash; } }
		public float normalizedTime { get { return m_normalizedTime; } }
		public float length { get { return 0f; } }
		public float speed { get { return m_speed; } }
		public bool loop { get { return false; } }
		/// <summary>True for the state last played, by its name or its layer-qualified name ("Base Layer.Idle").</summary>
		public bool IsName(string name)
		{
			if (m_hash == 0 || name == null) return false;
			int dot = name.LastIndexOf('.');
			return Animator.StringToHash(name) == m_hash || (dot >= 0 && Animator.StringToHash(name.Substring(dot + 1)) == m_hash);
		}
	}

	public struct AnimatorClipInfo
	{
		readonly AnimationClip m_clip;
		readonly float m_weight;
		internal AnimatorClipInfo(AnimationClip clip, float weight)
		{
			m_clip = clip;
			m_weight = weight;
		}
		public AnimationClip clip { get { return m_clip; } }
		public float weight { get { return m_weight; } }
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

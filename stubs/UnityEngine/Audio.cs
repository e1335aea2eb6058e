// Stand-in for the Unity engine: AudioSource. Nothing is heard here; a source remembers what it was
// told (clip, volume, pitch, loop, mute, priority, pan) and keeps the play state a real one would: it
// plays from Play until Stop, or until its clip's length has passed (scaled by pitch) when it does not
// loop. A blank clip (length 0) that does not loop ends after the frame it started in. Pause holds
// the position; UnPause goes on from it. Audio time follows the real clock, not Time.timeScale.
// What would be heard is logged: "[Sound] play CLIP [loop] volume V" (V as that frame left it; a fade-in
// starts low), "[Sound] stop CLIP" (of a source that was playing), "[Sound] se CLIP volume V" (a one-shot;
// V is the volume heard, 0 when muted).
// (AudioClip is in Assets.cs.)
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool m_playing;
		bool m_paused;
		float m_startTime;      // unscaled time at which position 0 was (or would have been) played
		float m_pausedAt;
		int m_playFrame;
		float m_oneShotUntil = -1f;
		int m_oneShotFrame = -1;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		/// <summary>The last clip given to PlayOneShot, and how many one-shots this source has played.</summary>
		public AudioClip lastOneShot { get; private set; }
		public int oneShotCount { get; private set; }

		static float Now { get { return Time.realtimeSinceStartup; } }
		float Length { get { return clip == null ? 0f : clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f); } }

		public bool isPlaying
		{
			get
			{
				bool oneShot = m_oneShotFrame >= 0 && (Now < m_oneShotUntil || Time.frameCount <= m_oneShotFrame);
				if (!m_playing || m_paused || clip == null) return oneShot;
				if (loop) return true;
				float length = Length;
				bool playing = length > 0f ? Now - m_startTime < length : Time.frameCount <= m_playFrame;
				if (!playing) m_playing = false;
				return playing || oneShot;
			}
		}

		/// <summary>The playback position in seconds.</summary>
		public float time
		{
			get
			{
				if (!m_playing || clip == null) return 0f;
				float t = (m_paused ? m_pausedAt : Now - m_startTime) * Mathf.Abs(pitch);
				if (clip.length <= 0f) return 0f;
				return loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set
			{
				float at = value / Mathf.Max(Mathf.Abs(pitch), 0.01f);
				if (m_paused) m_pausedAt = at;
				else m_startTime = Now - at;
			}
		}

		public void Play()
		{
			if (clip == null) return;
			// Logged as the frame ends, at the volume the frame left it (the caller sets it after Play).
			AudioClip played = clip;
			Engine.Post(() => Engine.Log("[Sound] play " + played.name + (loop ? " loop" : "") + " volume " + Heard(1f)));
			m_playing = true;
			m_paused = false;
			m_startTime = Now;
			m_playFrame = Time.frameCount;
		}
		string Heard(float scale) { return (mute ? 0f : volume * scale).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture); }
		public void Stop()
		{
			if (isPlaying && clip != null) Engine.Log("[Sound] stop " + clip.name);
			m_playing = false;
			m_paused = false;
			m_oneShotFrame = -1;
		}
		public void Pause()
		{
			if (!m_playing || m_paused) return;
			m_paused = true;
			m_pausedAt = Now - m_startTime;
		}
		public void UnPause()
		{
			if (!m_paused) return;
			m_paused = false;
			m_startTime = Now - m_pausedAt;
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			Engine.Log("[Sound] se " + clip.name + " volume " + Heard(volumeScale));
			lastOneShot = clip;
			oneShotCount++;
			m_oneShotFrame = Time.frameCount;
			m_oneShotUntil = Mathf.Max(m_oneShotUntil, Now + clip.length);
		}
	}
}

using System.Collections;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// One music track of the SoundManager: an AudioSource on its own persistent GameObject. The
	/// clip ("assets/bgm/NAME.ogg" in the "sound/bgm" bundle) is loaded when the track plays and let
	/// go when it is disposed. The track loops; after its first pass it restarts at its loop point
	/// (given in samples), past the intro. Fades run over frames; the volume heard is the set volume times
	/// the fade.
	/// </summary>
	public class BgmData : MonoBehaviour
	{
		private const string AssetBundleName = "sound/bgm";
		private const float DefaultFadeTime = 1.0f;
		/// <summary>
		/// Samples per second of the music clips, which gives the loop point in seconds.
		/// </summary>
		private const float SampleRate = 44100.0f;

		private string m_name;
		private int m_loopStartSamples;
		private AudioSource m_source;
		private float m_volume = 1.0f;
		private float m_fade = 1.0f;
		private float m_lastTime;
		/// <summary>
		/// Counts Play and Stop calls, so a fade started before one of them gives up.
		/// </summary>
		private int m_generation;

		public static BgmData Create(string name, int loopStartSamples)
		{
			GameObject go = new GameObject("Bgm_" + name);
			DontDestroyOnLoad(go);
			AudioSource source = go.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.loop = true;
			BgmData bgm = go.AddComponent<BgmData>();
			bgm.m_name = name;
			bgm.m_loopStartSamples = loopStartSamples;
			bgm.m_source = source;
			return bgm;
		}

		/// <summary>
		/// Plays from the start, fading in over fadeTime seconds (0: at once).
		/// </summary>
		public void Play(float fadeTime)
		{
			int generation = ++m_generation;
			if (m_source.clip == null)
			{
				m_source.clip = Game.Assets.AssetBundlesStorehouse.GetInstance.GetAudioClip(AssetBundleName, "assets/bgm/" + m_name + ".ogg");
			}
			m_fade = fadeTime > 0.0f ? 0.0f : 1.0f;
			ApplyVolume();
			m_source.time = 0.0f;
			m_lastTime = 0.0f;
			m_source.Play();
			if (fadeTime > 0.0f)
			{
				StartCoroutine(Fade(1.0f, fadeTime, generation));
			}
		}

		public void Stop()
		{
			++m_generation;
			m_source.Stop();
		}

		/// <summary>
		/// Fades out over a second and stops.
		/// </summary>
		public void FadeOut()
		{
			StartCoroutine(FadeOutAndStop(DefaultFadeTime, false));
		}

		/// <summary>
		/// Fades out over fadeTime seconds, stops and lets the clip go; run by the caller as a
		/// coroutine. A Play of this track meanwhile keeps it playing.
		/// </summary>
		public IEnumerator FadeOutAndDispose(float fadeTime)
		{
			return FadeOutAndStop(fadeTime, true);
		}

		public void SetVolume(float volume)
		{
			m_volume = volume;
			ApplyVolume();
		}

		private IEnumerator FadeOutAndStop(float fadeTime, bool dispose)
		{
			int generation = ++m_generation;
			yield return Fade(0.0f, fadeTime, generation);
			if (generation != m_generation)
			{
				yield break;
			}
			m_source.Stop();
			if (dispose)
			{
				m_source.clip = null;
			}
		}

		private IEnumerator Fade(float target, float fadeTime, int generation)
		{
			float start = m_fade;
			float elapsed = 0.0f;
			while (elapsed < fadeTime)
			{
				m_fade = start + (target - start) * Mathf.Clamp01(elapsed / fadeTime);
				ApplyVolume();
				yield return null;
				if (generation != m_generation)
				{
					yield break;
				}
				elapsed += Time.unscaledDeltaTime;
			}
			if (generation == m_generation)
			{
				m_fade = target;
				ApplyVolume();
			}
		}

		private void ApplyVolume()
		{
			if (m_source != null)
			{
				m_source.volume = m_volume * m_fade;
			}
		}

		/// <summary>
		/// When the looping source wraps back to the start, it goes on from the loop point instead.
		/// </summary>
		private void Update()
		{
			if (m_source == null || !m_source.isPlaying)
			{
				return;
			}
			float loopStart = m_loopStartSamples / SampleRate;
			float time = m_source.time;
			if (loopStart > 0.0f && time < m_lastTime && time < loopStart)
			{
				m_source.time = loopStart;
				time = loopStart;
			}
			m_lastTime = time;
		}
	}
}

/*
 * Holds an Animator still for m_stopTime seconds. Stop disables it and resets a timer, and Update
 * adds frame time until the limit is reached, then re-enables it.
 */
namespace Game.View.Common
{
	using Game.Common;

	using UnityEngine;

	public class AnimationManager : MyMonoBehaviour
	{
		[SerializeField] private Animator m_animator;
		[SerializeField] private float m_stopTime;
		[SerializeField] private bool m_isDestroyAfterFinish = true;

		private float m_currentStopTime;
		private bool m_isStop = false;

		private Callback m_onFinished;

		public void SetOnFinished(Callback v)
		{
			m_onFinished = v;
		}

		void Update()
		{
			if (!m_isStop)
			{
				return;
			}
			m_currentStopTime += Time.deltaTime;
			if (m_currentStopTime >= m_stopTime)
			{
				SetEnable(m_animator);
				m_isStop = false;
			}
		}

		public void Stop()
		{
			m_isStop = true;
			m_currentStopTime = 0;
			SetEnable(m_animator, false);
		}

		/// <summary>
		/// Runs the finish callback first and then, unless disabled in the inspector, destroys this
		/// object.
		/// </summary>
		public void OnFinished()
		{
			SafePerform(m_onFinished);
			if (m_isDestroyAfterFinish)
			{
				Destroy(gameObject);
			}
		}
	}
}

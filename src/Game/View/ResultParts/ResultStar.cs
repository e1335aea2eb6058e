/*
 * Drives the result screen's star animation and then an optional new-record animation, calling the
 * finish callback once the sequence is over. SetRecord must be called first, otherwise star
 * completion events are ignored.
 */
using Game.Common;
using Game.View.Common;
using Game.VO;
using UnityEngine;

namespace Game.View.ResultParts
{
	public class ResultStar : MyMonoBehaviour
	{
		[SerializeField] private Animator m_starAnimation = null;
		[SerializeField] private AnimationEventHandler m_newRecordAnimation = null;

		private CookingRecordVO m_record;
		private Callback m_onFinish;

		public void SetRecord(CookingRecordVO record)
		{
			m_record = record;
		}

		public void SetOnFinish(Callback value)
		{
			m_onFinish = value;
		}

		public void StartAnimation()
		{
			SetEnable(m_starAnimation, true);
		}

		public void FinishedStarAnimation(int starNum)
		{
			// Ignored until starNum reaches the record's star count. For a 2-star record the call
			// with 1 does nothing, and the call with 2 stops the star animator and moves on.
			if (m_record != null && m_record.GetStarNum() <= starNum && m_starAnimation != null)
			{
				m_starAnimation.Stop();
				m_starAnimation.enabled = false;
				StartNewRecordAnimation();
			}
		}

		private void StartNewRecordAnimation()
		{
			if (m_record.IsNewHighScore() && m_newRecordAnimation != null)
			{
				m_newRecordAnimation.SetListener("FinishedNewRecord", FinishedNewRecordAnimation);
				m_newRecordAnimation.Play();
			}
			else
				SafePerform(m_onFinish);
		}

		private void FinishedNewRecordAnimation()
		{
			SafePerform(m_onFinish);
		}
	}
}

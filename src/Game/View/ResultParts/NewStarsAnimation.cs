/*
 * Shows the "got new stars" popup effect and reports two moments to its owner: when the stars have
 * appeared and when the whole animation has ended. The appear callback fires at most once, and
 * finishing destroys the effect's GameObject, so the instance cannot be reused afterwards.
 */
using Core;
using Game.Assets;
using Game.Common;
using UnityEngine;

namespace Game.View.ResultParts
{
	public class NewStarsAnimation : BasePopup
	{
		[SerializeField] private GameObject m_starOne = null;
		[SerializeField] private GameObject m_starTwo = null;
		[SerializeField] private GameObject m_starThree = null;

		private int m_gotStarNum;
		private MyMonoBehaviour.Callback m_appearedGotNewStars;
		private MyMonoBehaviour.Callback m_finishedGotNewStarsAnimation;
		private bool m_isShowStarAnimation;

		public static NewStarsAnimation Build(bool isJapan, bool isSingular)
		{
			GameObject go;
			// The Japan prefab wins over the singular flag, and the plural prefab is used when
			// both flags are false. A missing prefab yields null.
			if (isJapan)
			{
				go = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Result/GetStarEffect");
			}
			else if (isSingular)
			{
				go = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Result/GotStarEffect");
			}
			else
			{
				go = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Result/GotStarsEffect");
			}
			if (go == null)
				return null;
			return go.GetComponent<NewStarsAnimation>();
		}

		public void SetGotStarNum(int v)
		{
			m_gotStarNum = v;
		}

		public void SetAppearedGotNewStars(MyMonoBehaviour.Callback callback)
		{
			m_appearedGotNewStars = callback;
		}

		public void SetFinishedGotNewStarsAnimation(MyMonoBehaviour.Callback callback)
		{
			m_finishedGotNewStarsAnimation = callback;
		}

		public void ShowStars()
		{
			// Only the star object matching the count is turned on. A count of 0 or anything above
			// 3 shows none.
			switch (m_gotStarNum)
			{
				case 1:
					SetActive(m_starOne, true);
					break;
				case 2:
					SetActive(m_starTwo, true);
					break;
				case 3:
					SetActive(m_starThree, true);
					break;
			}
		}

		public void ForceStopAnimation()
		{
			// Forcing a stop still delivers the appear callback first if it has not fired, then
			// the finish callback, then destroys the object.
			if (!m_isShowStarAnimation)
			{
				FinishedShowStarAnimation();
			}
			FinishedAnimation();
		}

		public void FinishedShowStarAnimation()
		{
			if (m_isShowStarAnimation)
				return;
			m_isShowStarAnimation = true;
			SafePerform(m_appearedGotNewStars);
		}

		public void FinishedAnimation()
		{
			SafePerform(m_finishedGotNewStarsAnimation);
			Object.Destroy(this.gameObject);
		}
	}
}

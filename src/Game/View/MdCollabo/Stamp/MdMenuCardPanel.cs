/*
 * Displays one menu card: its title, a row of ten medal slots built from prefabs, and completion
 * markers. The owner sets the card and four reward callbacks. It then calls UpdatePanel for a
 * plain refresh, or ShowGetMenuCardListEffect to reveal a newly gained stamp. The effect redraws
 * the medals with the new stamp highlighted and, after 1.5 seconds, calls the callback that
 * matches the card's stamp count.
 */
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

using Game.Assets;
using Game.VO;
using Core;

namespace Game.View.MdCollabo.Stamp
{
	public class MdMenuCardPanel : BaseView
	{
		[SerializeField]
		private Text m_title = null;

		[SerializeField]
		private WWWImage m_image = null;

		[SerializeField]
		private Transform m_medalParent = null;

		[SerializeField]
		private GameObject m_complete = null;

		[SerializeField]
		private GameObject m_completeFromNow = null;

		[SerializeField]
		private GameObject m_emptyMedalPrefab = null;

		[SerializeField]
		private GameObject m_bonusGem100Prefab = null;

		[SerializeField]
		private GameObject m_bonusGem200Prefab = null;

		[SerializeField]
		private GameObject m_completeMedalPrefab = null;

		private MdCollaboMenuCardVO m_menuCardVO = null;

		private System.Action<MdCollaboMenuCardVO> m_showGetLotteryTicket = null;
		private System.Action<MdCollaboMenuCardVO> m_showGetGem100 = null;
		private System.Action<MdCollaboMenuCardVO> m_showGetGem200 = null;
		private Callback m_dontGetCommodity = null;

		public void SetMenuCardVO(MdCollaboMenuCardVO vo)
		{
			m_menuCardVO = vo;
		}

		public void SetShowGetLotteryTicket(System.Action<MdCollaboMenuCardVO> v)
		{
			m_showGetLotteryTicket = v;
		}

		public void SetShowGetGem100(System.Action<MdCollaboMenuCardVO> v)
		{
			m_showGetGem100 = v;
		}

		public void SetShowGetGem200(System.Action<MdCollaboMenuCardVO> v)
		{
			m_showGetGem200 = v;
		}

		public void SetDontGetCommodity(Callback v)
		{
			m_dontGetCommodity = v;
		}

		public void UpdatePanel(float loadImageDelayTime)
		{
			// The medal image waits loadImageDelayTime seconds, while the title and complete
			// marker update at once.
			DelayAndRun(loadImageDelayTime, new Callback(LoadImage), true);
			SetTexts();
			ShowCompleteMessages();
		}

		private void LoadImage()
		{
			LoadImage(false);
		}

		private void SetTexts()
		{
			SetText(m_title, m_menuCardVO.GetTitleStr());
		}

		private void ShowCompleteMessages()
		{
			// A card that the latest stamp just completed is still new, so m_complete stays hidden
			// for it; StampCompleted shows m_completeFromNow instead.
			bool isShowed = m_menuCardVO.IsCollected() && !m_menuCardVO.IsNew();
			SetActive(m_complete, isShowed);
			if(isShowed)
			{
				SetActive(m_completeFromNow, false);
			}
		}

		public bool IsNew()
		{
			return m_menuCardVO.IsNew();
		}

		public void ShowGetMenuCardListEffect()
		{
			LoadImage(true);
			DelayAndRun(1.5f, new Callback(ShowGetCommodity), true);
		}

		public void StampCompleted()
		{
			if(m_menuCardVO.IsCollected())
			{
				SetActive(m_completeFromNow, true);
			}
		}

		private void LoadImage(bool showNewCard)
		{
			GameObject defaultPrefab = AssetBundlesStorehouse.GetInstance.GetPrefab(m_menuCardVO.GetStampName());
			GameObject newPrefab =null;
			if(showNewCard)
			{
				newPrefab = AssetBundlesStorehouse.GetInstance.GetPrefab(m_menuCardVO.GetNewStampName());
			}
			// newPrefab stays null unless showNewCard is true, so only the default prefab and the
			// parent are required before drawing.
			if(defaultPrefab == null || m_medalParent == null)
			{
				return;
			}
			
			UnityUtils.RemoveAllChildren(m_medalParent);

			// Slots are numbered 1 to 10. A slot whose chosen prefab is null is skipped rather
			// than instantiated.
			for(int i = 1 ; i <= 10 ; ++i)
			{
				GameObject temp = GetMedalPrefab(i, showNewCard, defaultPrefab, newPrefab);
				if(temp == null)
				{
					continue;
				}
				Instantiate(temp, Vector3.zero, Quaternion.identity, m_medalParent);
			}
		}

		private GameObject GetMedalPrefab(int index, bool showNewCard, GameObject defaultPrefab, GameObject newPrefab)
		{
			int bonusGem100 = m_menuCardVO.GetBonusGemCount100();
			int bonusGem200 = m_menuCardVO.GetBonusGemCount200();
			int current = m_menuCardVO.GetCurrentCollectionNum();
			// For a new card the latest stamp is not counted as already shown, so its slot can use
			// newPrefab or stay open. Example: 4 stamps on a new card with showNewCard gives
			// default medals in slots 1-3 and newPrefab in slot 4.
			if(m_menuCardVO.IsNew())
			{
				--current;
			}

			if(index <= current)
			{
				return defaultPrefab;
			}

			if(showNewCard && index == current + 1)
			{

				return newPrefab;
			}
			
			// Slot 10 is checked before the bonus slots, so a bonus index of 10 still draws the
			// complete medal.
			if(index == 10)
			{
				return m_completeMedalPrefab;
			}
			
			if(bonusGem100 == index)
			{
				return m_bonusGem100Prefab;
			}

			if(bonusGem200 == index)
			{
				return m_bonusGem200Prefab;
			}

			return m_emptyMedalPrefab;
		}

		private void ShowGetCommodity()
		{
			int bonusGem100 = m_menuCardVO.GetBonusGemCount100();
			int bonusGem200 = m_menuCardVO.GetBonusGemCount200();
			// Unlike in GetMedalPrefab, this count is not reduced for new cards. For example, 10
			// stamps runs the lottery callback, and with bonusGem100 equal to 5, 5 stamps runs the
			// gem 100 callback.
			int current = m_menuCardVO.GetCurrentCollectionNum();

			if(current == 10)
			{
				SafePerform(m_showGetLotteryTicket, m_menuCardVO);
			}
			else if(current == bonusGem100)
			{
				SafePerform(m_showGetGem100, m_menuCardVO);
			}
			else if(current == bonusGem200)
			{
				SafePerform(m_showGetGem200, m_menuCardVO);
			}
			else
			{
				SafePerform(m_dontGetCommodity);
			}
		}
	}
}

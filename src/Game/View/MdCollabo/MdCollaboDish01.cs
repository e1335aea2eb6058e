/*
 * Draws one tappable dish for a stage level, showing a cleared mark or an icon for what the level
 * gives. SetParams resets every indicator first and then turns on the ones that apply. A tap
 * reports the dish's level through the stored callback only when the dish is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Assets;
using Game.VO;

namespace Game.View.MdCollabo
{
	/// <summary>
    /// コラボ料理皿1(ボタン用)
	/// </summary>
	public class MdCollaboDish01 : BasePopup
	{
		//------------------------------------------------------------
		// インスペクター
		//------------------------------------------------------------

		[SerializeField] private GameObject    m_cleared;
		[SerializeField] private GameObject    m_presentBoxOn;
		[SerializeField] private GameObject    m_burgerOn;
		[SerializeField] private GameObject    m_coinOn;
		[SerializeField] private GameObject    m_gemOn;
		[SerializeField] private Text          m_num;

		/// <summary>
		/// Stored so OnTap can report which dish was tapped.
		/// </summary>
		private int                            m_level;
		private bool                           m_enabled;
		private CallbackOnTap                  m_onTap;

		public static GameObject Build()
		{
			// Built as a non-modal part with no animation and no header.
			GameObject prefab = BasePopup.Build("Prefab/EvdeVia'sUI/Dish_01", new BasePopup.Param(
				modal    : false,
				animation   : false,
				header : false
			));

			return prefab;
		}

		/// <summary>
		/// Every indicator is hidden before any is turned on, so reusing a dish leaves no old icon
		/// behind. A cleared dish shows only its cleared mark.
		/// </summary>
		public void SetParams(int level, bool cleared, bool enabled, CollaboRewardMasterVO reward, CallbackOnTap onTap)
		{
			m_level    = level;
			m_enabled  = enabled;
			m_onTap    = onTap;

			SetActive(m_cleared,       cleared);
			SetActive(m_presentBoxOn,  false);
			SetActive(m_burgerOn,      false);
			SetActive(m_coinOn,        false);
			SetActive(m_gemOn,         false);
			SetActive(m_num,           false);

			if (!cleared) {
				if (reward != null) {
					// A lottery ticket shows a present box, while coins and free stones show their
					// icon and the quantity. Any other type shows nothing.
					switch (reward.GetRewardType()) {
					case CollaboRewardMasterVO.RewardType.LotteryTicket:
						SetActive(m_presentBoxOn, true);
						break;
					case CollaboRewardMasterVO.RewardType.Coin:
						SetActive(m_coinOn,       true);
						SetActive(m_num,          true);
						SetText(m_num, reward.GetRewardQuantity());
						break;
					case CollaboRewardMasterVO.RewardType.FreeGem:
						SetActive(m_gemOn,        true);
						SetActive(m_num,          true);
						SetText(m_num, reward.GetRewardQuantity());
						break;
					default:
						break;
					}
				} else {
					// With no reward the dish shows a food icon, whose prefab name is
					// "CollaboFood_" plus Utils.ZeroPadding(level, 2).
					SetActive(m_burgerOn,     true);
					AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/EvdeVia'sUI/FoodIcons/CollaboFood_" + Utils.ZeroPadding(level, 2), m_burgerOn.transform, false);
				}
			}
		}

		public void Clear()
		{
			// Sets the same visible state as SetParams with cleared set to true, but leaves
			// m_enabled and the callback as they were.
			SetActive(m_cleared,       true);
			SetActive(m_presentBoxOn,  false);
			SetActive(m_burgerOn,      false);
			SetActive(m_coinOn,        false);
			SetActive(m_gemOn,         false);
			SetActive(m_num,           false);
		}

		/// <summary>
		/// 皿のタップ時に呼ばれる
		/// </summary>
		public void OnTap()
		{
			// A disabled dish ignores taps without playing a sound.
			if (!m_enabled) {
				return;
			}
			if (m_onTap != null) {
				m_onTap(m_level);
			}
			SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
		}

		public delegate void CallbackOnTap(int level);
	}
}

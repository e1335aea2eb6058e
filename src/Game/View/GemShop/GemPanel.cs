/*
 * Represents one purchasable gem pack in the shop list. The shop sets its gem count, price, tier
 * icon, sale state, expiry count and bonus items, and registers a buy callback together with the
 * pack's index. Bonuses are drawn by one of two GemPanelBonus layouts, chosen by whether gem, coin
 * or both are granted. The sale icon's active state is also the value returned by IsCampaign.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Core;
using Game.Assets;

namespace Game.View.GemShop
{
    public class GemPanel : MyMonoBehaviour
    {
        [SerializeField]
        private Text m_paidGemText;

        [SerializeField]
        private Text m_priceText;

        [SerializeField]
        private GameObject m_saleIcon;

        [SerializeField]
        private GemPanelBonus m_bonus01;

        [SerializeField]
        private GemPanelBonus m_bonus02;
        /// <summary>
        /// 期限表示
        /// </summary>
        [SerializeField] private LocalizeText m_expireCount;
        /// <summary>
        /// ジェムのアイコンを表示するオブジェクト
        /// </summary>
        [SerializeField] private GameObject m_gemIconParent;

		/// <summary>
		/// This is passed on to the bonus layouts for their icons, so SetGemShop01 must come before
		/// SetFreeItems.
		/// </summary>
		private GemShop01 m_gemShop01 = null;

        private int m_index;

        public delegate void CallbackOnBuy(int index);
        private CallbackOnBuy m_onBuy = null;

		public void SetGemShop01(GemShop01 gemShop01)
		{
			m_gemShop01 = gemShop01;
		}

        public void SetPaidGem(int paidGem)
        {
            if (m_paidGemText != null)
            {
                m_paidGemText.text = string.Format("{0}", paidGem);
            }
        }

        public void SetCampaign(bool campaign)
        {
            SetActive(m_saleIcon, campaign);
        }

		public void SetFreeItems(int freeGem, int campaignFreeGem, int freeCoin, int campaignFreeCoin)
		{
			int gem = freeGem + campaignFreeGem;
			int coin = freeCoin + campaignFreeCoin;

			// The sums include campaign amounts. For example, freeGem 0 with campaignFreeGem 50
			// and no coin counts as a gem-only bonus and uses the second layout.
			if (0 < gem && 0 < coin)
			{
				m_bonus01.gameObject.SetActive(true);
				m_bonus02.gameObject.SetActive(false);
				m_bonus01.Initialize(m_gemShop01, freeGem, campaignFreeGem, freeCoin, campaignFreeCoin);
			}
			else if (0 < gem || 0 < coin)
			{
				m_bonus01.gameObject.SetActive(false);
				m_bonus02.gameObject.SetActive(true);
				m_bonus02.Initialize(m_gemShop01, freeGem, campaignFreeGem, freeCoin, campaignFreeCoin);
			}
			else
			{
				m_bonus01.gameObject.SetActive(false);
				m_bonus02.gameObject.SetActive(false);
			}
		}

        public void SetExpireCount(int count)
        {
            if (count == 0)
            {
                // A zero count hides both the countdown and the sale icon, after which IsCampaign
                // returns false.
                m_expireCount.gameObject.SetActive(false);

                //キャンペーン解除(終了したけどサーバー側で管理している分)
                SetActive(m_saleIcon, false);
            }
            else
            {
                m_expireCount.gameObject.SetActive(true);
                SetText(m_expireCount, "EVENT_221_ATO0", count);
            }
        }

		public void SetPrice(string value)
		{
			if (m_priceText != null)
			{
				m_priceText.text = value;
			}
		}

        public void SetTier(int tier)
        {
            if (tier > 0)
            {
                // D2 pads the tier to two digits, so tier 3 loads GemIcon03. Each call adds
                // another icon under the holder without removing earlier ones.
                string path = "Prefab/GemShop/GemIcon" + string.Format("{0:D2}", tier);
                var item = CreatePrefab(path, false);
                item.transform.SetParent(m_gemIconParent.transform, false);
            }
        }

        /// <summary>
        /// The index is stored here and passed back to the callback by OnBuy, so one callback can
        /// serve every panel.
        /// </summary>
        public void SetOnBuy(int index, CallbackOnBuy onBuy)
        {
            m_index = index;
            m_onBuy = onBuy;
        }

        public void OnBuy()
        {
            if (m_onBuy != null)
            {
                m_onBuy(m_index);
            }
        }

        public bool IsCampaign()
        {
            if (m_saleIcon != null)
            {
                return m_saleIcon.activeSelf;
            }

            return false;
        }
    }
}

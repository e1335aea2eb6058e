/*
 * Describes one purchasable store product. It pairs a required StoreMasterVO, which supplies the
 * code, product id, gem and coin amounts and tier, with an optional CampaignStoreVO that adds
 * campaign gems, coins and an expire count, and it holds localized price fields that are set
 * separately. Store-backed getters return 0 or an empty string when no store master is present,
 * and campaign getters return 0 when no campaign is attached. SetCampainStore compares against
 * GetCode, so the store master passed to the constructor must already be in place for a campaign
 * to attach.
 */
using UnityEngine;

namespace Game.VO
{
    public class ProductVO
    {
        private StoreMasterVO m_storeMaster;
        private CampaignStoreVO m_campaignStore;
        private string m_isoCurrencyCode = string.Empty;
        private decimal m_localizedPrice;
        private string m_localizedPriceString = string.Empty;

        public ProductVO(StoreMasterVO value)
        {
            // If value is null, SetStoreMaster ignores it, leaving GetCode at 0, which no campaign
            // store code other than 0 can match.
            SetStoreMaster(value);
        }

        /// <summary>
        /// Private and reachable only from the constructor, so the store master can't be replaced
        /// later.
        /// </summary>
        void SetStoreMaster(StoreMasterVO value)
        {
            if (value == null)
            {
                return;
            }

            m_storeMaster = value;
        }

        protected StoreMasterVO GetStoreMaster()
        {
            return m_storeMaster;
        }

        public void SetCampainStore(CampaignStoreVO value)
        {
            // Null detaches any campaign, so isCampaign becomes false and the campaign getters
            // fall back to 0.
            if (value == null)
            {
                m_campaignStore = null;
                return;
            }

            // A campaign for another store code is ignored without clearing the current one; e.g.
            // with product code 12, a campaign whose store code is 13 leaves any earlier campaign
            // attached.
            if (GetCode() != value.GetStoreCode())
            {
                return;
            }

            m_campaignStore = value;
        }

        protected CampaignStoreVO GetCampainStore()
        {
            return m_campaignStore;
        }

        public void SetIsoCurrencyCode(string value)
        {
            m_isoCurrencyCode = value;
        }

        /// <summary>
        /// Despite its name, this parameterless overload is the getter and returns the value last
        /// passed to the setter, or the initial empty string.
        /// </summary>
        public string SetIsoCurrencyCode()
        {
            return m_isoCurrencyCode;
        }

        public decimal GetLocalizedPrice()
        {
            return m_localizedPrice;
        }

        public void SetLocalizedPrice(decimal value)
        {
            m_localizedPrice = value;
        }

        public string GetLocalizedPriceString()
        {
            return m_localizedPriceString;
        }

        public void SetLocalizedPriceString(string value)
        {
            m_localizedPriceString = value;
        }

        public int GetCode()
        {
            StoreMasterVO value = GetStoreMaster();
            if (value == null)
            {
                return 0;
            }

            return value.GetCode();
        }

        public string GetProductId()
        {
            StoreMasterVO value = GetStoreMaster();
            if (value == null)
            {
                return string.Empty;
            }

            return value.GetProductId();
        }

        public int GetPaidGem()
        {
            StoreMasterVO value = GetStoreMaster();
            if (value == null)
            {
                return 0;
            }

            return value.GetPaidGem();
        }

        public int GetFreeGem()
        {
            StoreMasterVO value = GetStoreMaster();
            if (value == null)
            {
                return 0;
            }

            return value.GetFreeGem();
        }

        public int GetCoin()
        {
            StoreMasterVO value = GetStoreMaster();
            if (value == null)
            {
                return 0;
            }

            return value.GetCoin();
        }

        public int GetCampaignFreeGem()
        {
            if (m_campaignStore == null)
            {
                return 0;
            }

            return m_campaignStore.GetFreeGem();
        }

        public int GetCampaignCoin()
        {
            if (m_campaignStore == null)
            {
                return 0;
            }

            return m_campaignStore.GetCoin();
        }

        public bool isCampaign()
        {
            // True whenever a matching campaign is attached; GetExpireCount and AddExpireCount
            // depend on this.
            return m_campaignStore != null;
        }

        public int GetExpireCount()
        {
            // 0 without a campaign; otherwise the campaign's own count.
            return isCampaign() ? m_campaignStore.GetExpireCount() : 0;
        }

        /// <summary>
        /// Forwards the change to the attached campaign object; without one the call does nothing.
        /// </summary>
        public void AddExpireCount(int value)
        {
            if (m_campaignStore == null)
            {
                return;
            }

            m_campaignStore.AddExpireCount(value);
        }

        public int GetTier()
        {
            StoreMasterVO value = GetStoreMaster();
            if (value == null)
            {
                return 0;
            }

            return value.GetTier();

        }
    }
}

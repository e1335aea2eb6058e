/*
 * Read-only wrapper over one store master row. It exposes the code, product id, gem and coin
 * amounts, tier and availability, and maps the int store and client types onto two-value enums.
 */
using UnityEngine;

namespace Game.VO
{
    public class StoreMasterVO
    {
        private Data m_data;
        public struct Data
        {
            public int code;
            public int store_type;
            public int client_type;
            public string product_id;
            public int yen;
            public double price;
            public string price_locale;
            public int paid_gem;
            public int free_gem;
            public int coin;
            public string bridge_product_name;
            public string bridge_product_name_free;
            public int available;
            public int tier;
        }

        public struct Response
        {
            public Data[] store_masters;
        }

        public enum StoreType
        {
            iOS = 1,
            Android = 2,
        }

        public enum ClientType
        {
            Japan = 1,
            Overseas = 2,
        }

        /// <summary>
        /// The default argument is a zeroed Data, so every number is 0 and every string is null;
        /// with it, GetStoreType gives Android and GetClientType gives Overseas.
        /// </summary>
        public StoreMasterVO(Data data = new Data())
        {
            m_data = data;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        public StoreType GetStoreType()
        {
            // Only 1 maps to iOS; any other value, including 0 or 3, maps to Android.
            return m_data.store_type == (int)StoreType.iOS ? StoreType.iOS : StoreType.Android;
        }

        public ClientType GetClientType()
        {
            // Only 1 maps to Japan; every other value maps to Overseas.
            return m_data.client_type == (int)ClientType.Japan ? ClientType.Japan : ClientType.Overseas;
        }

        public string GetProductId()
        {
            return m_data.product_id;
        }

        public int GetPaidGem()
        {
            return m_data.paid_gem;
        }

        public int GetFreeGem()
        {
            return m_data.free_gem;
        }

        public int GetCoin()
        {
            return m_data.coin;
        }

        public bool IsAvailable()
        {
            // Only exactly 1 counts as available.
            return m_data.available == 1;
        }

        public int GetTier()
        {
            return m_data.tier;
        }
    }
}

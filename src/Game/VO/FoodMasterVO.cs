/*
 * Read-only wrapper around one dish record. Each getter returns a Data field as stored, except
 * that IsHit turns hit_flag into a bool; the URLs are passed through unchanged.
 */
using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// 料理マスター
    /// </summary>
    public class FoodMasterVO
    {
        #region Define

        public struct Response
        {
            public Data[] food_masters;
        }

        public struct Data
        {
            public int code;                //!< 料理コード
            public string name;             //!< 料理名
            public string image_url;        //!< 画像URL
            public string url;              //!< リンク先URL
            public int hit_flag;            //!< 当たり判定(1:当たり)
            public int common_mail_code;    //!< 定型文コード
        }
        #endregion

        #region PrivateField
        private Data m_data;
        #endregion

        #region Initialize
        public FoodMasterVO(Data data)
        {
            m_data = data;
        }
        #endregion

        #region Method
        public int GetCode()
        {
            return m_data.code;
        }

        public string GetName()
        {
            return m_data.name;
        }

        public string GetImageUrl()
        {
            return m_data.image_url;
        }

        public string GetUrl()
        {
            return m_data.url;
        }

        /// <summary>
        /// Only the value 1 counts as a hit; 0 or any other number returns false.
        /// </summary>
        public bool IsHit()
        {
            return (m_data.hit_flag == 1);
        }

        public int GetCommonMailCode()
        {
            return m_data.common_mail_code;
        }
        #endregion
    }
}

/*
 * Base class for shop level masters. Its virtual getters cover the level's identity, clear reward,
 * star earnings thresholds, time limit and customer count, plus star-check helpers. Each member
 * returns 0 or false here, so a concrete level type must override them to give real values.
 */
using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// ショップレベルマスター
    /// </summary>
    public class IShopLevelMasterVO
    {
        #region Define

        #endregion

        #region Ctor
        public IShopLevelMasterVO()
        {
        }
        #endregion

        #region Virtual
        #region IShopLevelMasterVO Virtual
        public virtual int GetCode()
        {
            return 0;
        }

        public virtual int GetShopCode()
        {
            return 0;
        }

        public virtual int GetLevel()
        {
            return 0;
        }
        /// <summary>
        /// ステージクリア時の獲得コイン
        /// </summary>
        /// <returns>ステージクリア時の獲得コイン</returns>
        public virtual int GetClearCoin()
        {
            // Defaults to 0; this class holds no data.
            return 0;
        }

        /// <summary>
        /// 1つ星の獲得金額
        /// </summary>
        /// <returns>1つ星の獲得金額</returns>
        public virtual int GetEarningsStar1()
        {
            return 0;
        }

        /// <summary>
        /// 2つ星の獲得金額
        /// </summary>
        /// <returns>2つ星の獲得金額</returns>
        public virtual int GetEarningsStar2()
        {
            return 0;
        }

        /// <summary>
        /// 3つ星の獲得金額
        /// </summary>
        /// <returns>3つ星の獲得金額</returns>
        public virtual int GetEarningsStar3()
        {
            return 0;
        }

        /// <summary>
        /// ステージの制限時間
        /// </summary>
        /// <returns>ステージの制限時間</returns>
        public virtual int GetTimeLimit()
        {
            return 0;
        }

        /// <summary>
        /// ステージの出現お客様人数
        /// </summary>
        /// <returns>ステージの出現お客様人数</returns>
        public virtual int GetCustomerCount()
        {
            return 0;
        }

        /// <summary>
        /// The base treats the one-star threshold as never reached for any value; the two- and
        /// three-star checks behave the same.
        /// </summary>
        public virtual bool IsOverEarningsStar1(int value)
        {
            return false;
        }

        public virtual bool IsOverEarningsStar2(int value)
        {
            return false;
        }

        public virtual bool IsOverEarningsStar3(int value)
        {
            return false;
        }

        /// <summary>
        /// Returns 0 stars for any earnings value unless overridden.
        /// </summary>
        public virtual int CalculateStarNum(int value)
        {
            return 0;
        }
        #endregion
        #endregion
    }
}

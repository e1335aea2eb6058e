/*
 * Base class for customer masters. Each member is a virtual with a neutral default (0, false, null
 * or SoundManager.Se.None), and CustomerMasterVO and ExtraCustomerMasterVO override the members
 * their data supports. Callers holding this type get 0 for any timer or tip a subclass leaves
 * alone, and null from the list getters in the base version. GetPerfectTime has the only
 * non-trivial default, the fixed PERFECT_TIME value.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// お客様マスター
    /// </summary>
    public class ICustomerMasterVO
    {
        #region Define

        #endregion

        #region Const
        /// <summary>
        /// Shared by every instance and returned unchanged by GetPerfectTime unless a subclass
        /// overrides it.
        /// </summary>
        private static readonly float PERFECT_TIME = 3;  //!< パーフェクト判定範囲
        #endregion

        #region Initialize
        /// <summary>
        /// Parameterless and empty; subclasses keep their own data.
        /// </summary>
        public ICustomerMasterVO()
        {
        }
        #endregion

        /// <summary>
        /// The values start at 1, so a position of 0 from zeroed data matches neither side.
        /// </summary>
        public enum CustomerPosition
        {
            LEFT = 1,
            RIGHT = 2
        }

        #region Virtual
        #region ICustomerMasterVO Virtual
        /// <summary>
        /// GeneratorManager.GeneratePersonMasterVOのMasterをセットする
        /// </summary>
        /// <param name="master"></param>
        public virtual void SetPersonMaster(PersonMasterVO master)
        {

        }

        /// <summary>
        /// 出現ショップレベルコードの取得
        /// </summary>
        /// <returns>出現ショップレベルコード</returns>
        public virtual int GetShopLevelCode()
        {
            return 0;
        }
        /// <summary>
        /// 出現タイミングの取得
        /// </summary>
        /// <returns></returns>
        public virtual float GetAppearTime()
        {
            return 0.0f;
        }

        /// <summary>
        /// 人物コードの取得
        /// </summary>
        /// <returns></returns>
        public virtual int GetPersonCode()
        {
            return 0;
        }

        /// <summary>
        /// 表示位置がLeftの判定
        /// </summary>
        /// <returns>Left判定結果</returns>
        public virtual bool GeneratePositionIsLeft()
        {
            return false;
        }

        /// <summary>
        /// オーダーの取得
        /// </summary>
        /// <returns></returns>
        public virtual List<int> GetOrderCodes()
        {
            // The base returns null, while both subclasses build a parsed list instead.
            return null;
        }

        /// <summary>
        /// Does nothing by default, so an order added through a type that doesn't override this is
        /// dropped.
        /// </summary>
        public virtual void SetOrder(CommodityVO order)
        {
        }

        public virtual List<CommodityVO> GetOrders()
        {
            // Null here; both subclasses return their internal order list.
            return null;
        }

        /// <summary>
        /// パーフェクト時のチップ額を取得
        /// </summary>
        /// <returns>パーフェクト時のチップ額</returns>
        public virtual int GetPerfectTip()
        {
            return 0;
        }

        /// <summary>
        /// 笑顔時のチップ額を取得
        /// </summary>
        /// <returns>笑顔時のチップ額</returns>
        public virtual int GetSmileTip()
        {
            return 0;
        }

        /// <summary>
        /// 普通時のチップ額を取得
        /// </summary>
        /// <returns>普通時のチップ額</returns>
        public virtual int GetNormalTip()
        {
            return 0;
        }

        /// <summary>
        /// 登場のタイマー設定
        /// </summary>
        public virtual int GetWaitTime()
        {
            return 0;
        }

        /// <summary>
        /// 待機のタイマー設定
        /// </summary>
        public virtual int GetNormalTime()
        {
            return 0;
        }

        /// <summary>
        /// 怒りの遷移タイマー設定
        /// </summary>
        public virtual float GetAngerTime()
        {
            return 0f;
        }

        /// <summary>
        /// 怒り→再出現のタイマー設定
        /// </summary>
        public virtual int GetRecoverTime()
        {
            return 0;
        }

        /// <summary>
        /// グループ種別の取得
        /// </summary>
        /// <returns>グループ種別</returns>
        public virtual int GetGroupType()
        {
            // Defaults to 0; of the two subclasses, only ExtraCustomerMasterVO overrides it.
            return 0;
        }

        /// <summary>
        /// ランダマイザーアニメーションのPre部分のPrefab名を取得
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetSmilePrefabPartNames()
        {
            // Null by default; both subclasses return an empty list instead when no person master
            // is set.
            return null;
        }

        /// <summary>
        /// 通常ランダマイザーアニメーションのPre部分のPrefab名を取得
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetNormalPrefabPartNames()
        {
            return null;
        }

        /// <summary>
        /// 怒りランダマイザーアニメーションのPre部分のPrefab名を取得
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetAngreePrefabPartNames()
        {
            return null;
        }

        /// <summary>
        /// パーフェクト判定範囲の秒数
        /// </summary>
        /// <returns></returns>
        public virtual float GetPerfectTime()
        {
            return PERFECT_TIME;
        }

        public virtual SoundManager.Se GetVoice(PersonMasterVO.Voice voice)
        {
            // No voice by default; subclasses ask the attached person master.
            return SoundManager.Se.None;
        }

        #endregion
        #endregion
    }
}

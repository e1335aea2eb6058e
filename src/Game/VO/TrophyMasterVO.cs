/*
 * Abstract base for trophy master records. Subclasses supply identity and display data (code,
 * name, type, level, prefab paths, display order) through abstract members. The base class holds
 * an optional linked AchievementMasterVO and reads its goal, reward, shop and start-time values
 * through, returning 0, an empty string or false when none is linked. SetAchievementMaster logs
 * mismatched type or code but stores the record anyway, and the type predicates compare
 * GetTrophyType with TrophyVO.ETrophyType.
 */
namespace Game.VO
{
    /// <summary>
    /// Trophy基底
    /// </summary>
    /// <see cref="Game.VO.TrophyVO"/>
    public abstract class TrophyMasterVO
    {
        /// <summary>
        /// 紐付いてるAchievementMasterVO
        /// </summary>
        private AchievementMasterVO m_achievementMaster;

        /// <summary>
        /// コード
        /// </summary>
        /// <returns>コード</returns>
        public abstract int GetCode();

        /// <summary>
        /// 名前
        /// </summary>
        /// <returns>名前</returns>
        public abstract string GetName();

        /// <summary>
        /// グループ種別
        /// </summary>
        /// <returns>GroupType</returns>
        public abstract int GetGroupType();

        /// <summary>
        /// レベル
        /// </summary>
        /// <returns>レベル</returns>
        public abstract int GetLevel();

        /// <summary>
        /// Trophyの種別
        /// </summary>
        /// <returns>1:かぎしっぽ,2:ショップアイコン,3:メダル</returns>
        public abstract int GetTrophyType();

        /// <summary>
        /// プレハブファイルパス名
        /// </summary>
        /// <returns>プレハブファイルのパス名</returns>
        public abstract string GetPrefabPath();

        /// <summary>
        /// リスト用プレハブファイルパス名
        /// </summary>
        /// <returns>リスト用プレハブファイルのパス名</returns>
        public abstract string GetListPrefabPath();

        /// <summary>
        /// AssetBundle名
        /// </summary>
        /// <returns>AssetBundle名</returns>
        public abstract string GetListAssetBundleName();

        /// <summary>
        /// 表示順序
        /// </summary>
        /// <returns>表示順序</returns>
        public abstract int GetDisplayOrder();

        /// <summary>
        /// Set Achievement master.
        /// </summary>
        public void SetAchievementMaster(AchievementMasterVO value)
        {
            // A null argument skips both checks and clears the link, after which every achievement
            // getter returns its default.
            if (value != null)
            {
                // A trophy type mismatch only logs a development debug message; the record is not
                // rejected.
                if (GetTrophyType() != value.GetTrophyType())
                {
                    Core.TextLibrary.DebugLog("Set Illegal AchievementMasterVO TrophyType", Core.TextLibrary.ColorTag.red, Core.TextLibrary.DebugFlags.Development);
                }
                // This check runs regardless of the type check, so a record that is wrong in both
                // type and code logs two messages.
                if (GetCode() != value.GetTrophyCode())
                {
                    Core.TextLibrary.DebugLog("Set Illegal AchievementMasterVO Code", Core.TextLibrary.ColorTag.red, Core.TextLibrary.DebugFlags.Development);
                }
            }
            // Assigned whatever the checks above found, unlike MedalVO.SetMedalMaster, which drops
            // a master with a mismatched code.
            m_achievementMaster = value;
        }

        /// <summary>
        /// Get Achievement code.
        /// </summary>
        public int GetAchievementCode()
        {
            // 0 when no achievement is linked.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetCode();
        }

        /// <summary>
        /// Get Achievement description.
        /// </summary>
        public string GetAchievementDescription()
        {
            if (m_achievementMaster == null)
            {
                return string.Empty;
            }
            return m_achievementMaster.GetDescription();
        }

        /// <summary>
        /// Get Achievement id.
        /// </summary>
        public string GetAchievementId()
        {
            if (m_achievementMaster == null)
            {
                return string.Empty;
            }
            return m_achievementMaster.GetAchievementId();
        }

        /// <summary>
        /// Get Start time.
        /// </summary>
        public long GetStartTime()
        {
            // 0 when no achievement is linked; otherwise the linked master's value, unconverted.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetStartTime();
        }

        #region ダウンキャスト専用メゾット

        /// <summary>
        /// 猫Trophy
        /// </summary>
        /// <returns>猫ならTrue</returns>
        public bool IsCat()
        {
            // The type ids are compared against TrophyVO.ETrophyType, so the values returned by
            // subclasses must match that enum.
            return GetTrophyType() == (int)TrophyVO.ETrophyType.CAT;
        }

        /// <summary>
        /// ショップアイコン
        /// </summary>
        /// <returns>ショップアイコンならTrue</returns>
        public bool IsShopIcon()
        {
            // Same pattern as IsCat, compared against the SHOP_ICON value.
            return GetTrophyType() == (int)TrophyVO.ETrophyType.SHOP_ICON;
        }

        /// <summary>
        /// メダル
        /// </summary>
        /// <returns>メダルならTrue</returns>
        public bool IsMedal()
        {
            // Same pattern, compared against the MEDAL value.
            return GetTrophyType() == (int)TrophyVO.ETrophyType.MEDAL;
        }

        #endregion ダウンキャスト専用メゾット

        /// <summary>
        /// 選択しているTrophyTypeか
        /// </summary>
        public bool IsMatchTrophyType(int value)
        {
            // Takes a raw int, so callers can pass a stored type number or a cast ETrophyType
            // value.
            return GetTrophyType() == value;
        }

        #region 紐付いてるAchievementMasterVOに値取得を行ってる

        /// <summary>
        /// Achievementの達成条件値
        /// </summary>
        public int GetTargetCount()
        {
            // 0 when no achievement is linked.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetTargetCount();
        }

        /// <summary>
        /// Achievementの報酬金額
        /// </summary>
        public int GetRewardCoin()
        {
            // 0 when no achievement is linked.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetRewardCoin();
        }

        /// <summary>
        /// Achievementの報酬経験値
        /// </summary>
        public int GetRewardExp()
        {
            // 0 when no achievement is linked.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetRewardExp();
        }

        /// <summary>
        /// Achievementの報酬金ジェム
        /// </summary>
        public int GetRewardFreeGem()
        {
            // 0 when no achievement is linked.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetRewardFreeGem();
        }

        /// <summary>
        /// ショップ解除有り（紐付いてるAchievementMasterVOから、無ければfalse）
        /// </summary>
        public virtual bool IsShopIncluded()
        {
            // Virtual, so a subclass may answer without consulting the achievement.
            if (m_achievementMaster == null)
            {
                return false;
            }
            return m_achievementMaster.IsShopIncluded();
        }

        /// <summary>
        /// 獲得星（紐付いてるAchievementMasterVOから、無ければ0）
        /// </summary>
        public virtual int GetEarningsStars()
        {
            // Virtual like IsShopIncluded; the base falls back to 0 without an achievement.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetEarningsStars();
        }

        /// <summary>
        /// 解除店舗のコード（紐付いてるAchievementMasterVOから、無ければ0）
        /// </summary>
        public virtual int GetShopCode()
        {
            // Virtual; the base gives 0 when no achievement is linked.
            if (m_achievementMaster == null)
            {
                return 0;
            }
            return m_achievementMaster.GetShopCode();
        }

        /// <summary>
        /// 選択画面　プレハブファイル名（選択画面に出ない種別は空）
        /// </summary>
        public virtual string GetSelectLevelPrefabPath()
        {
            // The base supplies an empty path; only an override provides a real one.
            return string.Empty;
        }

        /// <summary>
        /// 選択画面　アセットバンドルファイル名（選択画面に出ない種別は空）
        /// </summary>
        public virtual string GetSelectLevelAssetBundleName()
        {
            // Empty in the base, paired with GetSelectLevelPrefabPath.
            return string.Empty;
        }

        /// <summary>
        /// Achievement取得
        /// </summary>
        /// <returns>取得してないだったら、nullを返します</returns>
        protected AchievementMasterVO GetAchievementMaster()
        {
            // Protected so subclasses can read fields that have no forwarding getter here.
            return m_achievementMaster;
        }

        #endregion 紐付いてるAchievementMasterVOに値取得を行ってる

    }
}

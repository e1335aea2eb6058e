/*
 * Supplies the trophy master values for one illumination item. Code, name, group and level come
 * from a struct copied in at construction, and resource paths and bundle names are built from
 * group and level. The shop and star values are taken from the achievement master that the base
 * class returns, and they fall back to false or 0 when none is found.
 */
using Core;

namespace Game.VO
{
    /// <summary>
    /// 作品ジュエルMaster情報
    /// </summary>
    public class IlluminationMasterVO : TrophyMasterVO
    {
        public struct Data
        {
            public int code; // 登録コード
            public string name; // 作品ジュエル名
            public int group_type; // グループ
            public int level; // 段階
            public int display_order; // 表示順
        }

        private Data m_data;
        public IlluminationMasterVO(Data data)
        {
            m_data = data;
        }

        /// <summary>
        /// 識別子
        /// </summary>
        public override int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// 名前 
        /// </summary>
        public override string GetName()
        {
            return m_data.name;
        }

        /// <summary>
        /// グループ
        /// </summary>
        public override int GetGroupType()
        {
            return m_data.group_type;
        }

        /// <summary>
        /// 段階
        /// </summary>
        public override int GetLevel()
        {
            return m_data.level;
        }

        /// <summary>
        /// トロフィータイプ
        /// </summary>
        public override int GetTrophyType()
        {
            // This is a fixed trophy type, the same for every record of this class.
            return 4;
        }

        /// <summary>
        /// プレハブファイル名
        /// </summary>
        public override string GetPrefabPath()
        {
            // The group number appears twice, once as the folder and once as the file prefix,
            // followed by an underscore and the level; each number is passed through
            // Utils.ZeroPadding with 2.
            return "Prefab/Home/illumination/" + Utils.ZeroPadding(GetGroupType(), 2) + "/" + Utils.ZeroPadding(GetGroupType(), 2) + "_" + Utils.ZeroPadding(GetLevel(), 2);
        }

        /// <summary>
        /// リスト用プレハブファイル名
        /// </summary>
        public override string GetListPrefabPath()
        {
            // Uses the same layout as the home prefab path, under the gallery folder.
            return "Prefab/Gallery/illumination/" + Utils.ZeroPadding(GetGroupType(), 2) + "/" + Utils.ZeroPadding(GetGroupType(), 2) + "_" + Utils.ZeroPadding(GetLevel(), 2);
        }

        /// <summary>
        /// アセットバンドルファイル名
        /// </summary>
        public string GetAssetBundleName()
        {
            // Built from the group only, so every level of a group resolves to the same bundle.
            return "illumination/" + Utils.ZeroPadding(GetGroupType(), 2);
        }

        /// <summary>
        /// リスト用アセットバンドルファイル名
        /// </summary>
        public override string GetListAssetBundleName()
        {
            // The list view loads from that same per-group bundle.
            return GetAssetBundleName();
        }

        /// <summary>
        /// 表示順
        /// </summary>
        public override int GetDisplayOrder()
        {
            return m_data.display_order;
        }

        /// <summary>
        /// ショップ解除有り
        /// </summary>
        public override bool IsShopIncluded()
        {
            // Without an achievement master, this reports no shop unlock, and the two methods
            // below report 0.
            AchievementMasterVO achievementMaster = GetAchievementMaster();
            if(achievementMaster == null)
            {
                return false;
            }
            return achievementMaster.IsShopIncluded();
        }

        /// <summary>
        /// 獲得星
        /// </summary>
        public override int GetEarningsStars()
        {
            AchievementMasterVO achievementMaster = GetAchievementMaster();
            if (achievementMaster == null)
            {
                return 0;
            }
            return achievementMaster.GetEarningsStars();
        }

        /// <summary>
        /// 解除店舗の商品コード
        /// </summary>
        public override int GetShopCode()
        {
            AchievementMasterVO achievementMaster = GetAchievementMaster();
            if (achievementMaster == null)
            {
                return 0;
            }
            return achievementMaster.GetShopCode();
        }


        /// <summary>
        /// 選択画面　プレハブファイル名
        /// </summary>
        public override string GetSelectLevelPrefabPath()
        {
            return "Prefab/SelectLevel/Illuminations/" + Utils.ZeroPadding(GetGroupType(), 2) + "/" + Utils.ZeroPadding(GetGroupType(), 2) + "_" + Utils.ZeroPadding(GetLevel(), 2);
        }

        /// <summary>
        /// 選択画面　アセットバンドルファイル名
        /// </summary>
        public override string GetSelectLevelAssetBundleName()
        {
            string groupType = Utils.ZeroPadding(GetGroupType(), 2);
            // Unlike GetAssetBundleName, the select-level bundle name includes the level, so each
            // level has its own bundle.
            return "select_level/illuminations/" + groupType + "_" + Utils.ZeroPadding(GetLevel(), 2);
        }
    }
}

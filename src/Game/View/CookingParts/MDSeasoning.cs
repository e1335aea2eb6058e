/*
 * Seasoning source whose container and drag images depend on whether the storage reports
 * m_foodstuffType as enabled for the current shop level. When it is enabled, the level-1 prefab is
 * always used. Otherwise the container follows the kitchen's level and the drag image uses the
 * master's own drag prefab name.
 */
using Game.VO;
using UnityEngine;
using Game.Assets;
using Core;

namespace Game.View.CookingParts
{
    /// <summary>
    /// 調味料
    /// </summary>
    public class MDSeasoning : Seasoning
    {
        [SerializeField]
        private int m_foodstuffType;

        public MDSeasoning() {}

        protected override GameObject CreateFoodContainer()
        {
            // When enabled, the container path ends in "_" plus the zero-padded 1 instead of the
            // kitchen level.
            if (s_storege.IsEnabledCurrentShopLevel(m_foodstuffType))
            {
                return AssetBundlesStorehouse.GetInstance.GetGameObject(
                    GetFoodPrefabPath() + "/Food_" + Utils.ZeroPadding(m_foodType) + "_" + Utils.ZeroPadding(1),transform);
            }
            return AssetBundlesStorehouse.GetInstance.GetGameObject(
                GetFoodPrefabPath() + "/Food_" + Utils.ZeroPadding(m_foodType) + "_" + Utils.ZeroPadding(m_kitchenVO.GetLevel()),transform);
        }

        /// <summary>
        /// ドラッグのPrefabパスを取得する
        /// </summary>
        protected override string GetDragPrefabPath()
        {
            // Without a foodstuff master there is nothing to drag, so the path is empty.
            if (m_foodstuffMasterVO == null)
            {
                return string.Empty;
            }

            if (s_storege.IsEnabledCurrentShopLevel(m_foodstuffType))
            {
                return "Prefab/Stage/" + m_foodstuffMasterVO.GetShopType()
                    + "/Foods/Drag/Food_" + Utils.ZeroPadding( m_foodstuffMasterVO.GetBaseType()) + "_" + Utils.ZeroPadding(1);
            }
                return m_foodstuffMasterVO.GetDragPrefabName();
        }
    }
}

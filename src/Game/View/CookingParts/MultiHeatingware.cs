/*
 * Heating cookware that accepts foods of any base type listed in m_baseTypeArray and then applies
 * the base checks. While another cookware rolls over it carrying a foodstuff it cannot take, a
 * not-match icon is placed above that cookware. The icon is hidden again on rollout. The icon is
 * loaded once and reused.
 */
using UnityEngine;
using Core;
using Game.VO;
using Game.Lib;
using Game.Assets;
using Game.Common;

namespace Game.View.CookingParts
{
    /// <summary>
    /// ベースタイプを複数持ったコンロ
    /// </summary>
    public class MultiHeatingware : Heatingware
    {
        /// <summary>
        /// A null or empty list makes every food be refused.
        /// </summary>
        [SerializeField]
        private int[] m_baseTypeArray;

        private GameObject m_notMatchIcon;

        public MultiHeatingware() { }

        /// <summary>
        /// 食材が置けるかどうかを検査する
        /// </summary>
        public override bool CanAdd(CommodityVO food)
        {
            if(m_baseTypeArray == null || m_baseTypeArray.Length == 0)
            {
                return false;
            }
            if (food == null)
            {
                return false;
            }
            // The first listed base type equal to the food's base type hands the decision to the
            // base CanAdd.
            foreach(int baseType in m_baseTypeArray)
            {
                if(baseType == food.GetBaseType())
                {
                    return base.CanAdd(food);
                }
            }
            return false;
        }

        /// <summary>
        /// マッチしないときのアイコン表示
        /// </summary>
        private void ShowNotMatchIcon(BaseCookware target)
        {
            if(target == null)
            {
                return;
            }

            GameObject notMatchIcon = GetNotMatchIcon();
            if(notMatchIcon == null)
            {
                return;
            }

            BaseCookware baseCookware = target.GetComponent<BaseCookware>();
            if(baseCookware == null)
            {
                return;
            }

            // The icon is placed 80 units above the touched object, drawn at double size and moved
            // to the TouchObject sorting layer so it shows above it.
            Vector3 touchObjectPos = baseCookware.GetTouchObjectPos();
            touchObjectPos.y += 80.0f;
            notMatchIcon.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
            notMatchIcon.transform.position = touchObjectPos;
            UnityUtils.ChangeSortingLayers(notMatchIcon, "TouchObject");

            notMatchIcon.SetActive(true);
        }

        /// <summary>
        /// マッチしないときのアイコンを消す
        /// </summary>
        private void HideNotMatchIcon()
        {
            GameObject notMatchIcon = GetNotMatchIcon();
            if(notMatchIcon == null)
            {
                return;
            }

            // On hide the icon is reparented to this cookware before being deactivated.
            notMatchIcon.transform.SetParent(transform);
            notMatchIcon.SetActive(false);
        }

        /// <summary>
        /// マッチしないときのアイテムを返す
        /// </summary>
        private GameObject GetNotMatchIcon()
        {
            // The icon object is created only on first use and the same instance is kept
            // afterwards.
            if(m_notMatchIcon == null)
            {
                m_notMatchIcon = AssetBundlesStorehouse.GetInstance.GetGameObject(
                    "Prefab/Stage/Common/NotMatchIcon");
            }
            return m_notMatchIcon;
        }

        /// <summary>
        /// ロールオーバー
        /// </summary>
        public override void Rollover(GameObject currentTarget)
        {
            // The base rollover runs first; the icon check only applies when the cookware holds a
            // foodstuff.
            base.Rollover(currentTarget);

            BaseCookware baseCookware = currentTarget.GetComponent<BaseCookware>();
            if(baseCookware == null ||
                baseCookware.GetFoodstuff() == null)
            {
                return;
            }

            if(baseCookware != null &&
                !CanAdd(baseCookware.GetFoodstuff()))
            {
                ShowNotMatchIcon(baseCookware);
            }
        }

        public override void Rollout()
        {
            base.Rollout();
            HideNotMatchIcon();
        }
    }
}

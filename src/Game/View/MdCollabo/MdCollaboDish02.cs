/*
 * Displays one reward plate in the collaboration event popup. SetParams first hides every icon and
 * the count. It then turns on the icon that matches the reward, or, when there is no reward, a
 * disabled food icon for the given level. Build creates the popup from its prefab through
 * BasePopup, and SetParams works on the serialized fields wired up in that prefab.
 */
namespace Game.View.MdCollabo
{
    using Assets;
    using Game.Common;
    using Core;
    using UnityEngine;
    using UnityEngine.UI;
    using VO;

    /// <summary>
    /// McDonald'sコラボ イベントシーン ポップアップ「お皿」クラス.
    /// </summary>
    public class MdCollaboDish02 : BasePopup
    {
        /// <summary>
        /// [InspectorField]プレゼントボックスOFF.
        /// </summary>
        [SerializeField]
        private GameObject m_presentBoxOff;

        /// <summary>
        /// [InspectorField]バーガーOFF.
        /// </summary>
        [SerializeField]
        private GameObject m_burgerOff;

        /// <summary>
        /// [InspectorField]コインOFF.
        /// </summary>
        [SerializeField]
        private GameObject m_coinOff;

        /// <summary>
        /// [InspectorField]ジェムOFF.
        /// </summary>
        [SerializeField]
        private GameObject m_gemOff;

        /// <summary>
        /// [InspectorField]数.
        /// </summary>
        [SerializeField]
        private Text m_num;

        /// <summary>
        /// Build.
        /// </summary>
        /// <returns>Build</returns>
        public static GameObject Build()
        {
            return BasePopup.Build(
                "Prefab/McDonald'sUI/Dish_02",
                new Param(false, false, false));
        }

        /// <summary>
        /// A null reward means the plate has no reward, and only in that case is level used; when a
        /// reward is given, level is ignored.
        /// </summary>
        public void SetParams(int level, CollaboRewardMasterVO reward)
        {
            // Everything is switched off first, so that icons and counts left from an earlier call
            // on the same plate do not stay visible.
            this.SetActive(this.m_presentBoxOff, false);
            this.SetActive(this.m_burgerOff, false);
            this.SetActive(this.m_coinOff, false);
            this.SetActive(this.m_gemOff, false);
            this.SetActive(this.m_num, false);
            if (reward != null)
            {
                switch (reward.GetRewardType())
                {
                // A lottery ticket shows only the present box, without any count.
                case CollaboRewardMasterVO.RewardType.LotteryTicket:
                    // くじ
                    this.SetActive(this.m_presentBoxOff, true);
                    break;
                case CollaboRewardMasterVO.RewardType.Coin:
                    // コイン
                    this.SetActive(this.m_coinOff, true);
                    this.SetActive(this.m_num, true);
                    // Coins and free gems both put their quantity into the one shared count text.
                    this.SetText(this.m_num, reward.GetRewardQuantity());
                    break;
                case CollaboRewardMasterVO.RewardType.FreeGem:
                    // フリージェム
                    this.SetActive(this.m_gemOff, true);
                    this.SetActive(this.m_num, true);
                    this.SetText(this.m_num, reward.GetRewardQuantity());
                    break;
                // Any other reward type leaves the plate with every icon and the count hidden.
                default:
                    break;
                }
            }
            else
            {
                // バーガー
                this.SetActive(this.m_burgerOff, true);
                // The icon prefab is loaded as a child of the burger object. Its name ends in the
                // level padded to two digits by Utils.ZeroPadding, so level 3 selects the prefab
                // ending in _03.
                AssetBundlesStorehouse.GetInstance.GetGameObject(
                    "Prefab/McDonald'sUI/FoodIcons/CollaboFoodDisabled_" + Utils.ZeroPadding(level, 2),
                    this.m_burgerOff.transform,
                    false);
            }
        }
    }
}

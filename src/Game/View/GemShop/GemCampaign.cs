/*
 * A popup that shows a campaign number. Build creates it from its prefab, and SetCampaignText
 * writes an integer into its text, so 20 shows as "20".
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.VO;
using Game.View.Common;
using Game.Assets;
using Core;

namespace Game.View.GemShop
{
    public class GemCampaign : BasePopup
    {
        [SerializeField] private Text m_campaignText;

        /// <summary>
        /// ポップアップの生成（外部からはこれを利用して生成する）
        /// </summary>
        public static GameObject Build()
        {
            return Build("Prefab/GemShop/GemCampaign", new Param(false, false, false));
        }

        public void SetCampaignText(int value)
        {
            m_campaignText.text = string.Format("{0}", value);
        }
    }
}

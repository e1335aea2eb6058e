/*
 * Renders one achievement row. SetAchievement stores the achievement and immediately lays out the
 * row in one of three states. A received achievement shows the complete mark. A receivable one
 * shows the accept button with its reward. Any other shows a progress percentage, a gauge and the
 * reward it will give. Only the first two states load the list icon asynchronously, and the image
 * holder stays hidden until that load finishes. SetOnAccept wires the accept button to a callback
 * that receives the stored achievement.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.VO;
using Core;
using Game.Common;
using Game.View.Common;
using Game.Assets;

namespace Game.View.GalleryParts
{
    /// <summary>
    /// アチーブメント１項目の管理
    /// </summary>
    public class GalleryPanelItem : MyMonoBehaviour
    {
        [SerializeField] private LocalizeText m_nameText;
        [SerializeField] private LocalizeText m_descriptionText;

        [SerializeField] private GameObject m_progressParent;
        [SerializeField] private GameObject m_progressImageParent;
        [SerializeField] private Text m_progressPecentText;
        [SerializeField] private Gauge m_progressGauge;

        [SerializeField] private GameObject m_complete;

        [SerializeField] private GameObject m_imageParent;

        [SerializeField] private Button m_acceptButton;
        [SerializeField] private GameObject m_recievedParamParent;
        [SerializeField] private Text m_rewardText;
        [SerializeField] private GameObject m_coinIcon;
        [SerializeField] private GameObject m_gemIcon;

        /// <summary>
        /// Both fields are read when the accept event fires, so SetOnAccept may be called before or
        /// after SetAchievement.
        /// </summary>
        AchievementVO m_achievement = null;
        System.Action<AchievementVO> m_onAccept = null;

        /// <summary>
        /// 初期化
        /// </summary>
        public void SetAchievement(AchievementVO value)
        {
            m_achievement = value;
            SetParam();
        }
        public void SetOnAccept(System.Action<AchievementVO> value)
        {
            m_onAccept = value;
            SetButtonListener(m_acceptButton, OnAccept);
        }

        void SetParam()
        {
            // A null achievement leaves every widget as it was: no text is changed and no icon is
            // loaded.
            if (m_achievement == null)
            {
                return;
            }

            SetText(m_nameText, m_achievement.GetName());
            SetText(m_descriptionText, m_achievement.GetAchievementDescription());

            // Hidden here and shown again only by LoadedIcon, so the icon slot never appears
            // before its prefab is placed; for in-progress rows it stays hidden.
            SetActive(m_imageParent, false);

            if (m_achievement.IsReceivable() || m_achievement.IsReceived())
            {
                // Received takes precedence over receivable. In this branch the complete mark
                // replaces the button, and the reward text and icons are not updated.
                if (m_achievement.IsReceived())
                {
                    // 受け取りフラグ済
                    SetActive(m_progressImageParent, false);
                    SetActive(m_complete, true);
                    SetActive(m_acceptButton, false);
                    SetActive(m_recievedParamParent, true);
                    SetActive(m_progressParent, false);
                }
                else
                {
                    SetActive(m_progressImageParent, false);
                    SetActive(m_complete, false);
                    SetActive(m_acceptButton, true);
                    SetActive(m_recievedParamParent, false);
                    SetActive(m_progressParent, false);

                    SetText(m_rewardText, m_achievement.GetReward());

                    SetRewardIcon();
                }

                LoadIcon();
            }
            else
            {
                SetActive(m_progressImageParent, true);
                SetActive(m_complete, false);
                SetActive(m_acceptButton, false);
                SetActive(m_recievedParamParent, false);
                SetActive(m_progressParent, true);

                // The rate is scaled and then truncated toward zero, so 0.756 becomes 75.6 and is
                // shown as "75%".
                SetText(m_progressPecentText, ((int)(m_achievement.GetProgressRate() * 100.0f)) + "%");

                SetText(m_rewardText, m_achievement.GetReward());

                SetRewardIcon();

                if (m_progressGauge != null)
                {
                    m_progressGauge.SetRate(m_achievement.GetProgressRate());
                }
            }
        }

        void SetRewardIcon()
        {
            // Coin takes priority, so a reward with both coin and free gem shows only the coin
            // icon. When both are zero, neither icon is changed.
            if (m_achievement.GetRewardCoin() != 0)
            {
                SetActive(m_coinIcon, true);
                SetActive(m_gemIcon, false);
            }
            else if (m_achievement.GetRewardFreeGem() != 0)
            {
                SetActive(m_coinIcon, false);
                SetActive(m_gemIcon, true);
            }
        }

        void LoadIcon()
        {
            AssetBundlesStorehouse.AsyncLoad param = new AssetBundlesStorehouse.AsyncLoad();
            param.callback = LoadedIcon;
            param.assetBundleName = m_achievement.GetListAssetBundleName();
            param.SetPrefabName = m_achievement.GetListPrefabPath();
            param.originalPosition = true;
            param.parent = m_imageParent.transform;
            AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param, false);
        }

        void LoadedIcon(Dictionary<string, GameObject> gameObjects)
        {
            GameObject go;
            // The object is looked up under the same prefab path given to the loader. Its local
            // position is reset inside the holder before the holder is shown.
            gameObjects.TryGetValue(m_achievement.GetListPrefabPath(), out go);
            SetLocalPosition(go, Vector3.zero);

            SetActive(m_imageParent, true);
        }

        void OnAccept()
        {
            // The tap sound plays first, before the callback is invoked.
            PlaySe(SoundManager.Se.Tap);
            SafePerform(m_onAccept, m_achievement);
        }
    }
}

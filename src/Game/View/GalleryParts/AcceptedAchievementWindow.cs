/*
 * Shows an earned-achievement message popup. SetAchievement stores the achievement and formats the
 * message with either the coin amount or the free gem amount. The OK button plays the tap sound
 * and starts the close animation, and OK_HANDLE is passed to Close only when that animation
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.VO;
using Game.View.Common;


namespace Game.View.GalleryParts
{
    /// <summary>
	/// 獲得した実績詳細ウィンドウ
	/// </summary>
	public class AcceptedAchievementWindow : BasePopup
    {
        public static readonly string OK_HANDLE = "OK_HANDLE";

        /// <summary>コイン・ジュエルの獲得を告げるメッセージ</summary>
        [SerializeField]
        private LocalizeText m_messageText;

        /// <summary>OKボタン</summary>
        [SerializeField]
        private Button m_okButton;

        /// <summary>コインを表すテキスト</summary>
        private string m_receiveCoinText = "EVENT_701_KOIN0OTENIIREMASHITA";
        /// <summary>ジュエルを表すテキスト</summary>
        private string m_receiveGemText = "ACHIVEMENT_258_JIEMU0OTENIIREMASHITA";

        /// <summary>実績VO</summary>
        private AchievementVO m_achievement;

        /// <summary>
        /// ウィンドウのプレハブを取得
        /// </summary>
        /// <returns>ウィンドウのオブジェクト</returns>
        public static GameObject Build()
        {
            return BasePopup.Build("Prefab/Collection/AcceptedAchievementWindow");
        }

        /// <summary>
        /// 実績VOを設定
        /// </summary>
        /// <param name="value">実績VO</param>
        public void SetAchievement(AchievementVO value)
        {
            // The value must not be null, because its reward type is read right away without a
            // check.
            m_achievement = value;
            // Only the Coin type gets the coin message. Every other reward type uses the gem key
            // with GetRewardFreeGem as its format argument.
            if (m_achievement.GetRewardType() == AchievementVO.RewardType.Coin)
            {
                SetText(m_messageText, m_receiveCoinText, m_achievement.GetRewardCoin());
            }
            else
            {
                SetText(m_messageText, m_receiveGemText, m_achievement.GetRewardFreeGem());
            }
        }

        /// <summary>
        /// イベント設定
        /// </summary>
        protected override void OnSetListeners()
        {
            SetButtonListener(m_okButton, OnClose);
        }

        /// <summary>
        /// close
        /// </summary>
        public void OnClose()
        {
            // The tap sound plays before the close animation starts. No handle is raised until
            // FinishedCloseAnimation calls Close with OK_HANDLE.
            PlaySe(SoundManager.Se.Tap);
            StartCloseAnimation();
        }

        /// <summary>
        /// 閉じアニメーション終了
        /// </summary>
        protected override void FinishedCloseAnimation()
        {
            Close(OK_HANDLE, true, true);
        }
    }
}

/*
 * Popup that shows a review entry's gem amount and description and reports the user's choice
 * through named handles. Tapping review plays the tap sound, fires REVIEW_HANDLE, then takes the
 * close path. Closing plays the cancel sound and starts the close animation, and Close fires
 * CLOSE_HANDLE only when that animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.VO;

namespace Game.View.Common
{
    /// <summary>
    /// レビュー窓
    /// </summary>
    public class ReviewWindow : Game.Common.BasePopup
    {
        /// <summary>
        /// ハンドル名
        /// </summary>
        public static readonly string REVIEW_HANDLE = "review";
        public static readonly string CLOSE_HANDLE  = "close";

        [SerializeField]
        private Button m_reviewButton;

        [SerializeField]
        private Button m_closeButton;

        [SerializeField]
        private LocalizeText m_descriptionText;

        [SerializeField]
        private Text m_gemText;

        /// <summary>
        /// プレハブPath
        /// </summary>
        public static GameObject Build()
        {
            return Game.Common.BasePopup.Build("Prefab/Common/Window/ReviewWindow", new Game.Common.BasePopup.Param(true, false, false));
        }

        /// <summary>
        /// レビュー情報
        /// </summary>
        Game.VO.ReviewMasterVO m_reviewMaster = null;

        /// <summary>
        /// レビュー情報を設定
        /// </summary>
        /// <param name="value"></param>
        public void SetReviewMaster(Game.VO.ReviewMasterVO value)
        {
            m_reviewMaster = value;

            // A null value is stored, but the texts keep their previous contents.
            if(m_reviewMaster == null) { return; }

            SetText(m_gemText, m_reviewMaster.GetGem());
            SetText(m_descriptionText, m_reviewMaster.GetDescription());
        }

        protected override void OnSetListeners()
        {
            SetButtonListener(m_reviewButton, OnReview);
            SetButtonListener(m_closeButton, OnClose);
        }

        /// <summary>
        /// レビューを書く
        /// </summary>
        private void OnReview()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            
            // The review handle fires before the close path, so a review tap also plays the cancel
            // sound and is followed by CLOSE_HANDLE once the animation ends.
            Call(REVIEW_HANDLE);
            OnClose();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        private void OnClose()
        {
            PlaySe(Core.SoundManager.Se.Cancel);

            StartCloseAnimation();
        }

        protected override void FinishedCloseAnimation()
        {
            Close(CLOSE_HANDLE, true, true);
        }
    }
}

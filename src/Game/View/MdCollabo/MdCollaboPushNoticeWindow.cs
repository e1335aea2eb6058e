/*
 * Notification popup that closes when tapped. Once its open animation has finished it runs a
 * callback supplied by the caller and then plays the general sound.
 */
namespace Game.View.MdCollabo
{
    using Game.Common;
    using Core;
    using UnityEngine;

    /// <summary>
    /// McDonald'sコラボ イベントシーン ポップアップ「プッシュ通知」クラス.
    /// </summary>
    public class MdCollaboPushNoticeWindow : BasePopup
    {
        /// <summary>
        /// Callback registered through SetOnOpen; it runs only if it was set before the open
        /// animation completes.
        /// </summary>
        private MyMonoBehaviour.Callback m_onOpen;

        /// <summary>
        /// Build.
        /// </summary>
        /// <returns>Build</returns>
        public static GameObject Build()
        {
            return BasePopup.Build(
                "Prefab/McDonald'sUI/PushNoticeWindow",
                new Param(true, false, false));
        }

        /// <summary>
        /// タップ
        /// </summary>
        public void OnClose()
        {
            this.PlaySe(SoundManager.Se.Tap);
            // Unlike the other windows in this event, this popup calls Close without a handle.
            this.Close(true, true);
        }

        /// <summary>
        /// オープン時（パラメータセット後）のコールバックを登録する
        /// </summary>
        /// <param name="onOpen">コールバック</param>
        public void SetOnOpen(MyMonoBehaviour.Callback onOpen)
        {
            m_onOpen = onOpen;
        }

        /// <summary>
        /// 開く処理が完了したときに呼ばれる.
        /// </summary>
        protected override void FinishedOpenAnimation()
        {
            base.FinishedOpenAnimation();
            // The callback runs after the base open handling and before the sound plays.
            MyMonoBehaviour.SafePerform(m_onOpen);
            this.PlaySe(SoundManager.Se.General_se_019);
        }
    }
}

/*
 * Confirmation popup that shows how many coins were received and closes with OK_HANDLE when OK is
 * tapped. SetCoin fills in both the number text and the description. A sound plays once the open
 * animation has ended.
 */
namespace Game.View.MdCollabo
{
    using Game.Common;
    using Core;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// McDonald'sコラボ イベントシーン ポップアップ「コイン獲得確認」クラス.
    /// </summary>
    public class MdCollaboGetCoinWindow : BasePopup
    {
        /// <summary>
        /// 「OK」を押した時.
        /// </summary>
        public static readonly string OK_HANDLE = "OK_HANDLE";

        /// <summary>
        /// [InspectorField]数値.
        /// </summary>
        [SerializeField]
        private Text m_numText;

        /// <summary>
        /// [InspectorField]テキスト.
        /// </summary>
        [SerializeField]
        private Text m_descriptionText;

        /// <summary>
        /// Build.
        /// </summary>
        /// <returns>Build</returns>
        public static GameObject Build()
        {
            return BasePopup.Build(
                "Prefab/McDonald'sUI/GetCoinWindow",
                new Param(true, false, false));
        }

        /// <summary>
        /// タップ
        /// </summary>
        public void OnClose()
        {
            // The tap sound is played first, then Close is called with OK_HANDLE to mark the OK
            // button as the reason for closing.
            this.PlaySe(SoundManager.Se.Tap);
            this.Close(OK_HANDLE, true, true);
        }

        /// <summary>
        /// 開く処理が完了したときに呼ばれる.
        /// </summary>
        protected override void FinishedOpenAnimation()
        {
            // The base open handling runs first, and only then does the received sound play.
            base.FinishedOpenAnimation();
            this.PlaySe(SoundManager.Se.General_se_019);
        }

        /// <summary>
        /// コインをセットする。
        /// </summary>
        /// <param name="coin">コイン</param>
        public void SetCoin(int coin)
        {
            this.SetText(this.m_numText, coin);
            if (this.m_descriptionText != null)
            {
                // The description text from the prefab serves as a format template: {0} in it is
                // replaced by the coin count. For example, "Got {0} coins" with 50 becomes "Got 50
                // coins". After the first call the placeholder is gone, so later calls leave the
                // description as it is.
                this.m_descriptionText.text = string.Format(this.m_descriptionText.text, coin);
            }
        }
    }
}

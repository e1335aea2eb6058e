/*
 * Confirmation popup for a received item whose picture is loaded from a URL. SetTitle chooses
 * between two pairs of title and text, and SetImage hands the image URL to a WWWImage component.
 * Tapping OK first runs the close animation. Only when that animation has finished does
 * FinishedCloseAnimation close the popup with OK_HANDLE.
 */
namespace Game.View.MdCollabo
{
    using Game.Common;
    using Core;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// McDonald'sコラボ イベントシーン ポップアップ「もろもろ獲得確認」クラス.
    /// </summary>
    public class MdCollaboMealTicketWindow : BasePopup
    {
        /// <summary>
        /// 「OK」を押した時.
        /// </summary>
        public static readonly string OK_HANDLE = "OK_HANDLE";

        /// <summary>
        /// [InspectorField]タイトル.
        /// </summary>
        [SerializeField]
        private Text m_title1;

        /// <summary>
        /// [InspectorField]タイトル.
        /// </summary>
        [SerializeField]
        private Text m_title2;

        /// <summary>
        /// [InspectorField]画像「ミールチケット」.
        /// </summary>
        [SerializeField]
        private WWWImage m_itemImage;

        /// <summary>
        /// [InspectorField]テキスト.
        /// </summary>
        [SerializeField]
        private Text m_text1;

        /// <summary>
        /// [InspectorField]テキスト.
        /// </summary>
        [SerializeField]
        private Text m_text2;

        /// <summary>
        /// Build.
        /// </summary>
        /// <returns>Build</returns>
        public static GameObject Build()
        {
            return BasePopup.Build(
                "Prefab/McDonald'sUI/MealTicketWindow",
                new Param(true, false, false));
        }

        /// <summary>
        /// タップ
        /// </summary>
        public void OnClose()
        {
            // The tap sound is played through the SoundManager singleton directly, not through the
            // popup's own PlaySe helper.
            SoundManager.getInstance.PlaySe(SoundManager.Se.Tap, null, false);
            // アニメーションを再生してウィンドウを閉じる
            this.StartCloseAnimation();
        }

        /// <summary>
        /// 閉じる処理が完了したときに呼ばれる
        /// </summary>
        protected override void FinishedCloseAnimation()
        {
            // This override does not call the base method. Instead it closes with OK_HANDLE, so
            // the popup closes only after its close animation has finished.
            this.Close(OK_HANDLE, true, true);
        }

        /// <summary>
        /// 開くアニメーションが完了したときに呼ばれる
        /// </summary>
        protected override void FinishedOpenAnimation()
        {
            base.FinishedOpenAnimation();
            // A result sound plays after the base open handling.
            this.PlaySe(SoundManager.Se.Result_se_003);
        }

        /// <summary>
        /// タイトルセット
        /// </summary>
        /// <param name="isStage">ステージの場合は、trueを、ロビーの場合はfalseを渡す</param>
        public void SetTitle(bool isStage)
        {
            // Each title is shown together with its own text, and only one of the two pairs is
            // visible: true shows m_title1 and m_text1, false shows m_title2 and m_text2.
            this.SetActive(this.m_title1, isStage);
            this.SetActive(this.m_title2, !isStage);
            this.SetActive(this.m_text1, isStage);
            this.SetActive(this.m_text2, !isStage);
        }

        /// <summary>
        /// 画像をセットする。
        /// </summary>
        /// <param name="url">URL</param>
        public void SetImage(string url)
        {
            // The URL is passed to the WWWImage component unchanged, and that component does the
            // loading.
            this.m_itemImage.SetImageUrl(url);
        }
    }
}

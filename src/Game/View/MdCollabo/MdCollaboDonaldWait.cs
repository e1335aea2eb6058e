/*
 * Shows a waiting character popup whose speech balloon appears only when SetText receives some
 * text.
 */
namespace Game.View.MdCollabo
{
    using Game.Common;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// McDonald'sコラボ イベントシーン ポップアップ「待機」クラス.
    /// </summary>
    public class MdCollaboDonaldWait : BasePopup
    {
        /// <summary>
        /// [InspectorField]風船.
        /// </summary>
        [SerializeField]
        private GameObject m_balloon;

        /// <summary>
        /// [InspectorField]テキスト.
        /// </summary>
        [SerializeField]
        private Text m_text;

        /// <summary>
        /// Build.
        /// </summary>
        /// <returns>Build</returns>
        public static GameObject Build()
        {
            return BasePopup.Build(
                "Prefab/McDonald'sUI/Ronald_wait",
                new Param(false, false, false));
        }

        /// <summary>
        /// テキストを設定する。
        /// </summary>
        /// <param name="text">表示するテキスト</param>
        public void SetText(string text)
        {
            // A null string and an empty string both count as no text, and either one hides the
            // balloon and the text together. In that case m_text is not rewritten, so it keeps
            // whatever it held before.
            bool bActive = text != null && text.Length > 0;

            this.SetActive(this.m_balloon, bActive);
            this.SetActive(this.m_text, bActive);
            if (bActive)
            {
                this.SetText(this.m_text, text);
            }
        }
    }
}

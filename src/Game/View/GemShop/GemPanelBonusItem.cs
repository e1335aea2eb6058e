/*
 * Displays one bonus line of a gem pack. It shows the gem or coin sprite taken from the shop and
 * the base amount. During a campaign, the base amount is grayed, the QuantityBatu object is shown,
 * and the campaign amount appears beside it.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;

namespace Game.View.GemShop
{
    /// <summary>
    /// ジェム購入画面で、ボーナスとしてジェムやコインを受け取っている場合の個別情報表示Panel
    /// </summary>
    public class GemPanelBonusItem : MyMonoBehaviour
    {
        /// <summary>
        /// アイテムの種類(コイン、ジェム)
        /// </summary>
        public enum ItemType
        {
            Gem,
            Coin
        }

        /// <summary>
        /// アイコン
        /// </summary>
        [SerializeField]
        private Image Icon;

        /// <summary>
        /// 「＋」
        /// </summary>
        [SerializeField]
        private Image QuantitySign;

        /// <summary>
        /// 個数
        /// </summary>
        [SerializeField]
        private Text QuantityValue;

        [SerializeField]
        private GameObject QuantityBatu;

        /// <summary>
        /// キャンペーン開催中を表すアイコン一式
        /// </summary>
        [SerializeField]
        private GameObject OverrideQuan;

        /// <summary>
        /// キャンペーン開催中の変更後の個数
        /// </summary>
        [SerializeField]
        private Text OverrideQuanValue;

        public void Initialize(GemShop01 gemShop01, ItemType type, int quantity, int campaignQuantity)
        {
            // アイコン
            switch (type)
            {
                case ItemType.Gem:
                    this.Icon.sprite = gemShop01.GetGemIcon();
                    break;

                case ItemType.Coin:
                    this.Icon.sprite = gemShop01.GetCoinIcon();
                    break;
            }

            // A nonzero campaign amount is shown as given, not added to the base. For example,
            // quantity 100 with campaignQuantity 150 shows a gray 100 and a separate 150.
            if (campaignQuantity == 0) // キャンペーンで個数に変更が無い場合
            {
                // Concatenating with an empty string turns the int into its decimal text.
                QuantityValue.text = string.Empty + quantity;
                QuantityBatu.SetActive(false);
                OverrideQuan.SetActive(false);
            }
            else
            {
                // Colors are changed only in this branch; the no-campaign branch leaves them as
                // they are.
                QuantitySign.color = Color.gray;
                QuantityValue.color = Color.gray;
                QuantityValue.text = string.Empty + quantity;

                QuantityBatu.SetActive(true);
                OverrideQuan.SetActive(true);

                // キャンペーン後の個数を表示
                OverrideQuanValue.text = string.Empty + campaignQuantity;
            }
        }
    }
}

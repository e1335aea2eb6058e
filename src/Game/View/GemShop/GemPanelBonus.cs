/*
 * Lays out up to two bonus entries, gem first and then coin, into its item slots in order.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;

namespace Game.View.GemShop
{
    public class GemPanelBonus : MyMonoBehaviour
    {
        [SerializeField]
        private GemPanelBonusItem[] Items;

        private class Node
        {
            public GemPanelBonusItem.ItemType type;
            public int quantity;
            public int campaignQuantity;
        }

		public void Initialize(GemShop01 gemShop01, int freeGem, int campaignFreeGem, int freeCoin, int campaignFreeCoin)
        {
			List<Node> nodes = new List<Node>();
			// An entry is added when either the base or the campaign amount is positive, so a
			// coin-only bonus lands in Items[0].
			if (freeGem > 0 || campaignFreeGem > 0)
			{
				nodes.Add(new Node{type = GemPanelBonusItem.ItemType.Gem, quantity = freeGem, campaignQuantity = campaignFreeGem });
			}
			if (freeCoin > 0 || campaignFreeCoin > 0)
			{
				nodes.Add(new Node{type = GemPanelBonusItem.ItemType.Coin, quantity = freeCoin, campaignQuantity = campaignFreeCoin });
			}

            // Only as many slots as there are entries are filled; later slots keep whatever they
            // showed before.
            int count = Mathf.Min(Items.Length, nodes.Count);
			for (int i = 0; i < count; i++)
			{
				Items[i].Initialize(gemShop01, nodes[i].type, nodes[i].quantity, nodes[i].campaignQuantity);
            }
        }
    }
}

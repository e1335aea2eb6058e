/*
 * Popup for buying more bonus items in packs. It pauses cooking time when it opens and resumes it
 * in Close. SetShopMaster fills the amount dropdown and the texts, SetBonusItemCount updates the
 * texts, and the charge button passes the chosen pack count to the caller's callback.
 */
using UnityEngine;
using System;
using Game.VO;
using UnityEngine.UI;
using Game.Lib;

namespace Game.View.CookingParts
{
		public class BonusItemWindow : Game.Common.BasePopup
		{
				/// <summary>
				/// The dropdown offers packs 1 through 10.
				/// </summary>
				private static readonly int PACK_MAX = 10;

				[SerializeField] private Text m_gemText;
				[SerializeField] private Dropdown m_amountDropdown;
				[SerializeField] private LocalizeText m_currentBonusNumText;
				[SerializeField] private LocalizeText m_afterBonusNumText;
				[SerializeField] private GameObject[] m_bonusItemParents;
				[SerializeField] private Button m_chargeBonusItemButton;
				[SerializeField] private Button m_closeButton;

				private ShopMasterVO m_shopMaster;
				private int m_bonusItemCount;
				private int m_pack = 1;
				private Action<int> m_onChargeBonusItemButton;
				private BonusFoodVO m_bonusFood;

				public static GameObject Build()
				{
						return Build("Prefab/Stage/Common/Bonusmenu", new Param(true, false, false));
				}

				protected override void Initialize()
				{
						GameUtils.StopCookingTime();

						this.SetButtonListener(m_closeButton, OnClose);
						this.SetButtonListener(m_chargeBonusItemButton, OnChargeBonusItem);
				}

				public void SetOnChargeBonusItemButton(Action<int> value)
				{
						m_onChargeBonusItemButton = value;
				}

				public void SetShopMaster(ShopMasterVO value)
				{
						m_shopMaster = value;
						this.SetDropdown();
						this.SetTexts();
				}

				public void SetBonusItemCount(int value)
				{
						m_bonusItemCount = value;
						this.SetTexts();
				}

				public void SetBonusFood(BonusFoodVO value)
				{
						m_bonusFood = value;

						string prefabName = m_bonusFood.GetPrefabName(false);
						GameObject prefab = Game.Assets.AssetBundlesStorehouse.GetInstance.GetPrefab(prefabName);
						if (prefab == null)
						{
								return;
						}

						// One preview copy is placed under each parent. It takes the parent's
						// SpriteRenderer sorting order, if the parent has one.
						foreach (GameObject bonusItemParent in m_bonusItemParents)
						{
								GameObject bonusFood = GameObject.Instantiate(prefab) as GameObject;
								if (bonusFood == null)
								{
										continue;
								}

								bonusFood.transform.SetParent(bonusItemParent.transform, false);

								SpriteRenderer pr = GetComponent<SpriteRenderer>(bonusItemParent, false);
								if (pr == null)
								{
										continue;
								}

								Core.UnityUtils.SetSortingOrderSpriteRenderers(bonusFood, pr.sortingOrder);
						}
				}

				/// <summary>
				/// Both texts and the price follow the selected pack count.
				/// </summary>
				private void SetTexts()
				{
						if (m_shopMaster == null)
						{
								return;
						}

						int rechargePrice = m_shopMaster.GetRechargePrice();
						int rechargeAmount = m_shopMaster.GetRechargeAmount();

						this.SetText(m_currentBonusNumText, "KITCHENUPG_4_SHOJIKAZU", m_bonusItemCount);
						// For example, with 4 items held, a recharge amount of 3, a price of 5 and
						// 2 packs, the texts show 4 and 10 and the price shows 10.
						this.SetText(m_afterBonusNumText, "KITCHENUPG_4_SHOJIKAZU", m_bonusItemCount + rechargeAmount * m_pack);
						this.SetText(m_gemText, rechargePrice * m_pack);
				}

				private void OnSelectAmount(int value)
				{
						this.PlaySe(Core.SoundManager.Se.Tap);

						// Dropdown indices start at 0, so index 0 means one pack.
						m_pack = value + 1;
						this.SetTexts();
				}

				private void SetDropdown()
				{
						if (m_amountDropdown == null)
						{
								return;
						}

						if (m_shopMaster == null)
						{
								return;
						}

						// Old listeners are removed first so a repeated call does not fire
						// OnSelectAmount twice.
						m_amountDropdown.onValueChanged.RemoveAllListeners();
						m_amountDropdown.onValueChanged.AddListener(OnSelectAmount);

						for (int count = 0; count < PACK_MAX; count++)
						{
								// With a recharge amount of 3, the options read +3, +6, up to +30.
								var data = new Dropdown.OptionData("+" + (m_shopMaster.GetRechargeAmount() * (count + 1)));
								m_amountDropdown.options.Add(data);
						}

						m_amountDropdown.value = 0;
						m_amountDropdown.RefreshShownValue();
				}

				private void OnChargeBonusItem()
				{
						this.PlaySe(Core.SoundManager.Se.Tap);
						SafePerform(m_onChargeBonusItemButton, m_pack);
				}

				private void OnClose()
				{
						this.PlaySe(Core.SoundManager.Se.Tap);
						this.Close();
				}

				public void Close()
				{
						// Resumes the cooking time stopped in Initialize. This runs both when the
						// close button is pressed and when Close is called directly.
						GameUtils.RunCookingTime();

						base.Close(true, true);
				}
		}
}

/*
 * Shows the current shop's bonus food as a stack of draggable copies and a charge button for when
 * the stock runs out. UpdateKitchenVO builds one hidden copy per add target. While cooking runs
 * and the shop's bonus is not locked, each Update compares the stored bonus count with the shown
 * count and reveals that many copies. Dragging takes the last visible copy and hides it. A drop
 * that an AddFoodCookware accepts keeps it hidden; otherwise it animates back and reappears.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.VO;
using UnityEngine.UI;

namespace Game.View.CookingParts
{
		public class BonusFood : AddFoodCookware
		{
				[SerializeField] private GameObject m_chargeButtonParent;
				[SerializeField] private List<GameObject> m_addTargets = new List<GameObject>();

				private GameObject m_targetGameObject = null;
				private Callback m_onChargeBonusItemButton;
				private Vector2 m_touchStratPos = Vector2.zero;
				private Vector3 m_touchTargetDefaultPos = Vector2.zero;

				private List<GameObject> m_foods = new List<GameObject>();
				/// <summary>
				/// A count of -1 differs from any non-negative stored count, so after a rebuild the
				/// next UpdateItems always re-applies visibility.
				/// </summary>
				private int m_itemCount = -1;

				private GameObject m_chargeButton;
				private GameObject m_disableMark;

				private BonusFoodVO m_food;
	
				private bool m_isOnline;

				public override bool IsFoodContainer()
				{
						return true;
				}

				public void SetOnChargeBonusItemButton(Callback value)
				{
						m_onChargeBonusItemButton = value;
				}

				public void SetIsOnline(bool value)
				{
						m_isOnline = value;
				}

				#region implemented abstract members of CookChild

				protected override void UpdateKitchenVO ()
				{
						this.CreatePrefab();
				}

				#endregion

				#region implemented abstract members of BaseCookware

				protected override void Update ()
				{
						base.Update ();

						if (!BaseCookware.IS_START_COOKING)
						{	
								return;
						}

						if (BaseCookware.s_storege.IsLockedBonusCurrentShop())
						{
								return;
						}
						
						this.UpdateItems();
				}
				#endregion

				/// <summary>
				/// Rebuilding destroys every earlier copy first, so calling this again does not
				/// stack duplicates.
				/// </summary>
				private void CreatePrefab()
				{
						if (m_food == null)
						{
								m_food = BaseCookware.s_storege.GetCurrentBonusFood();
						}

						if (m_foods == null) m_foods = new List<GameObject>();
						foreach (GameObject oldFood in m_foods)
						{
								if (oldFood != null) GameObject.Destroy(oldFood);
						}
						m_foods.Clear();
						m_itemCount = -1;

						foreach (GameObject addTarget in m_addTargets)
						{
							// Each copy takes the sorting order of its target's SpriteRenderer, or
							// 100 if the target has none. Targets whose food fails to create are
							// skipped, so m_foods can hold fewer entries than m_addTargets.
							int sortingOrder = 100;
							SpriteRenderer pr = GetComponent<SpriteRenderer>(addTarget, false);
							if (pr != null)
							{
									sortingOrder = pr.sortingOrder;
							}

							GameObject child = this.CreateFood(m_food, sortingOrder, false);
							if (child == null)
							{
									continue;
							}

							this.SetParent(child, addTarget, false);
							this.SetActive(child, false);	

							m_foods.Add(child);
						}

					// The button is created only once, but it is hidden after every rebuild until
					// UpdateItems finds a count of zero or less.
					this.SetChargeButton();
					this.HideChargeButton();
				}

				private void UpdateItems()
				{
						// The button state is checked every frame, even when the count is
						// unchanged.
						int bonusItemCount = BaseCookware.s_storege.GetCurrentBonusCount();
						if (bonusItemCount <= 0)
						{
								this.ShowChargeButton();
						}
						else
						{
								this.HideChargeButton();
						}

						if (m_itemCount == bonusItemCount) return;

						if (m_foods.Count == 0) 
						{
								this.CreatePrefab();
						}

						this.HideItems();

						m_itemCount = bonusItemCount;
					
						// Only as many copies as exist can be shown. For example, a count of 5
						// with 3 copies shows copies 0 to 2, and a count of 0 shows none.
						int num = Mathf.Min(m_itemCount, m_foods.Count);
						for (int count = 0; count < num; count++)
						{
								this.SetActive(m_foods[count], true);
						}
				}

				private void SetChargeButton()
				{
						if (m_chargeButtonParent == null)
						{
								return;
						}

						// The button and the disable mark are created together the first time
						// only; later calls return here.
						if (m_chargeButton != null)
						{
								return;
						}

						m_chargeButton = this.SetPrefab("Prefab/Stage/Common/UI_stage/Button_bonus", m_chargeButtonParent, false);

						this.SetChargeButtonParam();

						m_disableMark = this.SetPrefab("Prefab/Stage/Common/UI_stage/Disable_Mark", m_chargeButtonParent, false);
				}	

				private void SetChargeButtonParam()
				{
						if (m_chargeButton == null)
						{
								return;
						}
						
						Button button = m_chargeButton.GetComponent<Button>();
						this.SetButtonListener(button, OnChargeBonusItemButton);
						// Interactability follows the online flag at the time of the call, which
						// is why ShowChargeButton refreshes these settings before each show.
						this.SetInteractable(button, m_isOnline);


						if (m_food == null) 
						{
								return;
						}

						Text text = m_chargeButton.GetComponentInChildren<Text>();
						this.SetText(text, m_food.GetChargePrice());						
				}

				private void HideItems()
				{
						foreach (GameObject food in m_foods)
						{
								if (food == null)
								{
										continue;
								}

								food.SetActive(false);
						}
				}

				private void ShowChargeButton()
				{
						this.SetChargeButtonParam();
						this.SetActive(m_chargeButton, true);
						// When offline, the mark is drawn over the disabled button.
						this.SetActive(m_disableMark, !m_isOnline);
				}

				private void HideChargeButton()
				{
						this.SetActive(m_chargeButton, false);
						this.SetActive(m_disableMark, false);
				}

				// 追加するターゲットを取得
				private GameObject GetTarget()
				{
						// The scan runs from the end of the list, so the highest-index visible
						// copy is picked. This is the last copy that UpdateItems revealed.
						for (int count = 0; count < m_foods.Count; count++)
						{
								GameObject target = m_foods[m_foods.Count - count - 1];
								if (target.activeSelf)
								{
										return target;
								}
						}

						return null;
				}

				// 追加するターゲットの数を取得
				private int GetTargetCount()
				{
						if (m_addTargets == null) return 0;
						return m_addTargets.Count;
				}

				#region implemented abstract members of AddFoodCookware

			public override void TouchBegan (Vector2 touchPos)
				{
						// タッチ編集中は何もしない
						if (m_touchObject != null) return;

					// An existing drag object means a drag is already under way, so a second touch
					// is ignored.
					m_targetGameObject = this.GetTarget();
					if (m_targetGameObject == null) return;

					// The drag object starts at the touch point shifted by the food's drag offset
					// and scaled by its drag scale.
					base.CreateTouchObject(m_targetGameObject, touchPos + m_food.GetDragOffset(), m_food.GetDragScale(), false);
					if (m_touchObject == null) return;

					this.ChangeSortingLayer(m_touchObject);

						m_touchStratPos = touchPos;
						m_touchTargetDefaultPos = m_touchObject.transform.position;

					// ドラッグ配置になったら非表示
					m_targetGameObject.SetActive(false);

					this.PlaySe(m_onPickup, false);
				}

			public override void TouchMoved (Vector2 touchPos)
				{
						if (m_touchObject == null) return;

						// The drag object moves by the same amount as the finger since TouchBegan.
						// For example, a start at (10,10) and a touch at (15,12) shifts it by
						// (+5,+2) from its start position.
						Vector2 movePos = m_touchStratPos - touchPos;

						Vector3 newPos = new Vector3(m_touchTargetDefaultPos.x - movePos.x, m_touchTargetDefaultPos.y - movePos.y, m_touchTargetDefaultPos.z);
						m_touchObject.transform.position = newPos;
				}

			public override bool TouchEnded (Vector2 touchPos, List<GameObject> drops)
				{
						if (m_touchObject == null) return false;

				bool isDrop = false;
				AddFoodCookware target = null;
				// Drop candidates are checked in order up to this object itself. The first
				// AddFoodCookware that accepts the food decides the result, even if AddFood then
				// returns false.
				foreach (GameObject drop in drops)
				{
					if (drop == null) continue;

					// ドロップ対象が自身なら以降の要素は確認しない
					if (drop.transform == this.transform) break;

					target = drop.GetComponent<AddFoodCookware>();
					if (target != null && target.CanAdd(m_food))
					{
						isDrop = target.AddFood(m_food);

						break;
					}
				}

				// ドロップしてなければ元の位置に戻る
				if (isDrop)
				{
						this.OnFinishedEndedAnimation(isDrop);
				}
				else
				{
						this.OnEndedAnimation(touchPos);
				}

				return isDrop;
				}

				private void OnEndedAnimation(Vector2 touchPos)
				{
					if (m_food == null) return;

						this.StartEndedTouchAnimation(touchPos + m_food.GetDragOffset(), m_targetGameObject.transform.position, OnFinishedEndedAnimation);
				}

				private void OnFinishedEndedAnimation()
				{
						this.OnFinishedEndedAnimation(false);
				}


				/// <summary>
				/// Both endings destroy the drag object and re-show the source copy. After a drop,
				/// RemoveAddObject hides it again and clears the reference, so it stays hidden
				/// until UpdateItems re-applies the count.
				/// </summary>
				private void OnFinishedEndedAnimation(bool isDrop)
				{
						if (m_touchObject != null)
						{
								GameObject.Destroy(m_touchObject);
								m_touchObject = null;
						}
				
						if (m_targetGameObject != null)
						{
								m_targetGameObject.SetActive(true);
						}

						//ドロップ完了していれば追加用のオブジェクトは削除する
						if (isDrop)
						{
								this.RemoveAddObject();
						}
				}
			

				private void RemoveAddObject()
				{
						this.SetActive(m_targetGameObject, false);
						
						m_targetGameObject = null;
				}
			
				public override bool CanDelivery()
				{
						// ドラッグ可能
						return true;
				}

				private void OnChargeBonusItemButton()
				{
						this.PlaySe(Core.SoundManager.Se.Tap, false);
						SafePerform(m_onChargeBonusItemButton);
				}

				/// <summary>
				/// The replenish effect is spawned under the charge button's parent each time this
				/// is called.
				/// </summary>
				public void ShowChargeEffect()
				{
						this.SetPrefab("Prefab/Stage/Common/Particle/Replenish_Effect", m_chargeButtonParent, false);
				}
				#endregion

				/// <summary>
				/// No food yet counts as an incomplete recipe.
				/// </summary>
				public override bool IsCompletedRecipe()
				{
						return m_food == null ?  false : m_food.IsMatchRecipe();
				}
		}
}

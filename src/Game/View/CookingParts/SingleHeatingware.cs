/*
 * Builds a heating cookware that accepts only foods whose base type equals m_baseType. Each of the
 * five state prefabs combines a heating frame for m_form with a food image chosen for the level of
 * the current foodstuff of that base type. AddImage installs them. Nothing is built before the
 * kitchen level unlocks this part.
 */
using UnityEngine;
using Game.VO;
using Game.Lib;

namespace Game.View.CookingParts
{
	/**
	 * 単品調理器具.
	 */
	public class SingleHeatingware : Heatingware {
		[SerializeField] private int m_baseType;
	
		protected override void UpdateKitchenVO() {
			if (IsEnoughKitchenLevel() == false) {
				// 解放前なので、表示しない.
				return;
			}
			
			FoodstuffMasterVO currentFoodstuff = s_storege.GetCurrentFoodstuff(m_baseType);
			// Level 0 is used when no current foodstuff exists for the base type.
			int baseLevel = 0;
			if (currentFoodstuff != null) {
				baseLevel = currentFoodstuff.GetLevel();
			}
			GameObject thisPrefab;
			GameObject image;

			// フリー状態.
			thisPrefab = CreateCookingGameObject(GetHeatingPrefabName(0, m_form));
			// The frame and the food image share the same state index.
			image = CreateCookingGameObject(GetFoodCookwarePrefabName(0, baseLevel));
			// The food image is nested under the frame so the pair is handled as one state prefab.
			SetParent(image, thisPrefab, true);
			SetFreePrefab(thisPrefab);

			// ロールオーバー状態
			thisPrefab = CreateCookingGameObject(GetHeatingPrefabName(1, m_form));
			image = CreateCookingGameObject(GetFoodCookwarePrefabName(1, baseLevel));
			SetParent(image, thisPrefab, true);
			SetRolloverPrefab(thisPrefab);
			
			// 調理中.
			thisPrefab = CreateCookingGameObject(GetHeatingPrefabName(2, m_form));
			image = CreateCookingGameObject(GetFoodCookwarePrefabName(2, baseLevel));
			SetParent(image, thisPrefab, true);
			SetHeatingPrefab(thisPrefab);
			
			// 完了.
			thisPrefab = CreateCookingGameObject(GetHeatingPrefabName(3, m_form));
			image = CreateCookingGameObject(GetFoodCookwarePrefabName(3, baseLevel));
			SetParent(image, thisPrefab, true);
			SetFinishPrefab(thisPrefab);
			
			// 失敗状態.
			thisPrefab = CreateCookingGameObject(GetHeatingPrefabName(4, m_form));
			image = CreateCookingGameObject(GetFoodCookwarePrefabName(4, baseLevel));
			SetParent(image, thisPrefab, true);
			SetFailurePrefab(thisPrefab);
			
			// セットする.
			AddImage();
		}
		
		/**
		 * 追加出来るか調べる.
		 */
		public override bool CanAdd( CommodityVO food ) {
			if (food == null) {
				return false;
			}
			
			// A base-type mismatch is rejected before the base class checks run.
			if (m_baseType != food.GetBaseType()) {
				return false;
			}
			
			return base.CanAdd(food);
		}
	}
}

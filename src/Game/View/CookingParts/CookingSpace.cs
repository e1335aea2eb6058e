/*
 * Runs a serving spot that builds food from dropped commodities or foodstuffs. It accepts them
 * only when the combined ingredients still match a recipe in BaseCookware.s_storege. Once food
 * sits there, a burn timer runs on real time scaled by the cooking time scale. It pauses while the
 * player holds the food. Past half the kitchen's burned time, a flash loop speeds up. At the full
 * time the food turns to FAILURE and failure is reported. The space can also build a sample food
 * directly from a recipe. When m_isGlimpsesCollider is set, its collider is switched on only while
 * food is shown.
 */
using System;
using System.Collections.Generic;
using Core;
using Game.Common;
using Game.Lib;
using Game.Scene;
using Game.VO;
using UnityEngine;

namespace Game.View.CookingParts
{
	public class CookingSpace : FoodSpace, BaseSampleFood
	{
		[SerializeField] protected int m_baseType = 0;
		/// <summary>
		/// When true, the collider is disabled at start and enabled only while food is displayed.
		/// </summary>
		[SerializeField] private bool m_isGlimpsesCollider = false;
		[SerializeField] private bool m_canAddFoodstuff = true;
		[SerializeField] private bool m_isShowImage = false;
		
		private static readonly Color FLASH_COLOR = new Color( 1.0f, Utils.ConvertValue( 100, 0, 255, 0 , 1 ), Utils.ConvertValue( 100, 0, 255, 0 , 1 ), 1.0f );

		private GameObject m_dish = null;
		private bool m_isRollover = false;
		private Collider2D m_collider = null;
		private float m_totalTime = 0;
		private float m_preRealTime = 0;
		private bool m_isFinishEffect = false;
		private bool m_isHoldFood = false;
		private bool m_isFlashStarted = false;

		protected override void Start(){
            base.Start();
			m_collider = GetComponent<Collider2D>();
			GlimpsesCollider( false );
		}

		protected override void Update()
		{
			base.Update();
			// The timer runs only for kitchens at the needed level whose kitchen data defines a
			// burned time.
			if( !IsEnoughKitchenLevel() ){ return; }
			if( !m_kitchenVO.ExistBurnedTime() ){ return; }
			float realTime = Time.realtimeSinceStartup;
			float diffTime = realTime - m_preRealTime;
			// The baseline advances even while food is held, so held time is skipped rather than
			// added later.
			m_preRealTime = realTime;
			if( !m_isHoldFood ){
				m_totalTime += diffTime * GameUtils.GetCookingTimeScale();
			}

			// E.g. burned time 20: the flash starts at 10 scaled seconds and the food fails at 20.
			if( m_totalTime >= m_kitchenVO.GetBurnedTime() )
			{
				PastExpirationDate();
			}else if ( m_totalTime >= m_kitchenVO.GetBurnedTime() * 0.5f ){
				PastHalfOfExpirationDate();
			}
		}

		private void GlimpsesCollider( bool visible )
		{
			if( m_isGlimpsesCollider == false ){ return; }
			SetEnable( m_collider, visible );
		}

		public int GetBaseType()
		{
			return m_baseType;
		}

		protected override void UpdateKitchenVO()
		{
			SetImage();
		}

		/******************************************/
		// 画像設定
		/******************************************/
		private void SetImage()
		{
			if( m_isShowImage == false ){ return; }
			if( m_dish != null ){
                UnityEngine.Object.Destroy( m_dish );					//画像表示非表示
			}
			// The old dish object is destroyed first, so at most one dish image hangs under this
			// space.
			m_dish = CreateCookingGameObject( GetDishPrefabName(), false );
			SetParent( m_dish, transform, false );
			SpriteRenderer sprite = GetComponent<SpriteRenderer>();
			if( sprite == null ){ return; }
			// The dish takes this space's sorting order and layer so it draws in the same place
			// among the sprites.
			UnityUtils.ChangeOrderInLayers( m_dish, sprite.sortingOrder );
			UnityUtils.ChangeSortingLayers( m_dish, sprite.sortingLayerName );
		}

		private GameObject SetPrefab( string prefabName )
		{
            GameObject obj = CreateCookingGameObject( prefabName, false );
			if( obj == null ){ return null; }

			obj.transform.SetParent( transform, false );
			SpriteRenderer dishRenderer = obj.GetComponentInChildren<SpriteRenderer>();
			// The object is discarded unless both it and this space have a SpriteRenderer, so
			// callers get either a usable object or null.
			if( dishRenderer == null ){ 
                UnityEngine.Object.Destroy( obj );
				return null;
			}
			SpriteRenderer mySpriteRenderer = GetComponent<SpriteRenderer>();
			if( mySpriteRenderer == null ){ 
                UnityEngine.Object.Destroy( obj );
				return null;
			}
			dishRenderer.sortingOrder = mySpriteRenderer.sortingOrder;
			return obj;
		}

		/// <summary>
		/// 料理を生成する
		/// </summary>
		public bool CreateSampleFood( RecipeMasterVO recipe, KitchenVO kitchen )
		{
			// Fills the food from the recipe's foodstuff list and marks it picked out; it returns
			// true in every case.
			if( m_food == null ){ m_food = new FoodVO(); }
			m_food.SetRecipeMaster( recipe );
			foreach( FoodstuffMasterVO foodstuff in recipe.GetFoodstuffs() )
			{
				m_food.AddFoodMaster( foodstuff );
			}
			m_food.SetState( CommodityVO.EState.PICK_OUT ); 
			m_isAdded = true;
			return true;
		}

		protected void AddFoodPrefab()
		{
			AddFoodPrefab( transform );
			// Enabling the collider after the food prefab is shown lets the new food be touched.
			GlimpsesCollider( true );
		}

		/******************************************/
		// Rollover Rollout Animation
		/******************************************/
		public void RolloverEffect()
		{
			ScaleUp();
		}

		private void ScaleUp()
		{
			// Rollout restores scale 1; m_isRollover keeps this from reapplying while hovering.
			m_target.transform.localScale = new Vector3( 1.4f, 1.4f, 1.0f );
		}

		public override void Rollover( GameObject currentTarget )
		{
			if( currentTarget == null || m_target == null ){ return; }
			if( m_canAddFoodstuff == false ){ return; }
			if( m_isRollover ){ return; }
			BaseCookware cookware = MyMonoBehaviour.GetComponent<BaseCookware>( currentTarget, false );
			// If the hovered object is cookware, neither its food nor its foodstuff could be
			// added, so no highlight is shown. Non-cookware targets still highlight.
			if( cookware != null && CanAdd( cookware.GetFood() ) == false && CanAdd( cookware.GetFoodstuff() ) == false ){ return; }
			RolloverEffect();
			m_isRollover = true;
		}

		public override void Rollout()
		{
			if( m_target == null ){ return; }
			m_target.transform.localScale = new Vector3( 1, 1, 1 );
			m_isRollover = false;
		}

		public override void TouchBegan( Vector2 touchPos )
		{
			// Holding food pauses the burn timer in Update until the food is dropped or returned.
			m_isHoldFood = HoldFood( touchPos, false );
		}

		public override void TouchMoved( Vector2 touchPos )
		{
			MoveFood( touchPos );
		}

		public override bool TouchEnded( Vector2 touchPos, List<GameObject> drops )
		{
			return DropFood( touchPos, drops );
		}
		
		protected override void OnDropedFood()
		{
			base.OnDropedFood();
			// Setting m_isFinishEffect ends the flash loop at its next callback, and the collider
			// is hidden again for the now empty space.
			m_food = null;
			m_isFinishEffect = true;
			m_isHoldFood = false;
			GlimpsesCollider( false );
		}

		protected override void OnReturnedFood()
		{
			base.OnReturnedFood();
			m_isHoldFood = false;
		}

		/******************************************/
		// Foodstuff
		/******************************************/
		public override bool CanAdd( CommodityVO commodity )
		{
			if( m_canAddFoodstuff == false && m_isAdded == true ){ return false; }
			if( commodity == null ){ return false; }
			if( commodity.IsFailure() ){ return false; }
			// Either the commodity or the food already here must contain this space's base type.
			if( commodity.HaveFoodstuff( m_baseType ) == false )
			{
				if( m_food == null ){ return false; }
				if( m_food.HaveFoodstuff( m_baseType ) == false ){ return false; }
			}
	
			// An empty space accepts any commodity that passed the checks above.
			if( m_food == null ){
				return true;
			}

			if( m_food.IsFailure() ){ return false; }
			if( commodity.IsAfterCooking() == false ){ return false; }
			if( m_food.CheckAddOrder( commodity ) == false ){ return false; }
			// Rejects overlap: no foodstuff may be added twice.
			foreach( FoodstuffMasterVO addedFood in commodity.GetAddedFoods() )
			{
				if( m_food.HaveFoodstuff( addedFood ) ){ return false; }
			}
			List<FoodstuffMasterVO> foods = m_food.GetAddedFoods();
			foods.AddRange( commodity.GetAddedFoods() );
			// The merged ingredient list must still match a recipe.
			RecipeMasterVO recipe = BaseCookware.s_storege.GetRecipe( foods );
			if( recipe == null ){ return false; }

			return true;
		}

		public override bool AddFood( CommodityVO commodity )
		{
			if( !IsEnoughKitchenLevel() ){ return false; }
			if( commodity == null ){ return false; }

			if( m_food == null )
			{
				m_food = new FoodVO();
				// New food restarts the burn timer and allows a new flash sequence.
				m_totalTime = 0;
				m_isFlashStarted = false;
			}
			
			List<FoodstuffMasterVO> foods = m_food.GetAddedFoods();
			foods.AddRange( commodity.GetAddedFoods() );
			RecipeMasterVO recipe = BaseCookware.s_storege.GetRecipe( foods );
			if( recipe == null ){ return false; }

			// Merging happens only after the recipe check, so a failed lookup leaves the food as
			// it was.
			CopyAddedFood( ref commodity, ref m_food );
			m_food.SetRecipeMaster( recipe );
			m_isAdded = true;
			AddFoodPrefab();
			return true;
		}

		public override bool CanAdd( FoodstuffMasterVO foodstuff )
		{
			if( m_canAddFoodstuff == false ){ return false; }
			if( foodstuff == null ){ return false; }
			if( m_food == null ){ return false; }
			if( m_food.IsFailure() ){ return false; }

			if( m_food.HaveFoodstuff( foodstuff ) ){ return false; }

			// Toppings must be allowed for the food's current stage, before or after cooking.
			if( m_food.IsBeforeCooking() && foodstuff.CanBeforeTopping() == false ){ return false; }
			if( m_food.IsAfterCooking() && foodstuff.CanAfterTopping() == false ){ return false; }

			if( m_food.CheckAddOrder( foodstuff ) == false ){ return false; }

			List<FoodstuffMasterVO> foods = m_food.GetAddedFoods();
			foods.Add( foodstuff );
			RecipeMasterVO recipe = BaseCookware.s_storege.GetRecipe( foods );
			if( recipe == null ){ return false; }

			return true;
		}

		public override bool AddFoodstuff( FoodstuffMasterVO foodstuff )
		{
			if( !IsEnoughKitchenLevel() ){ return false; }
			// Expects m_food to exist, as CanAdd(FoodstuffMasterVO) requires; call that first.
			List<FoodstuffMasterVO> foods = m_food.GetAddedFoods();
			foods.Add( foodstuff );
			RecipeMasterVO recipe = BaseCookware.s_storege.GetRecipe( foods );
			if( recipe == null ){ return false; }

			m_food.SetRecipeMaster( recipe );
			m_food.AddFoodMaster( foodstuff );
			m_isAdded = true;
			AddFoodPrefab();
			return true;
		}

		/******************************************/
		// 調理効果
		/******************************************/
		private void PastHalfOfExpirationDate()
		{
			if( m_food == null ){ return; }
			if( m_food.IsFailure() ){ return; }
			// The flash is started once per food; later frames past the halfway point skip it.
			if( m_isFlashStarted ){ return; }
			m_isFlashStarted = true;
			StartFinishedAnimation();
		}

		private void PastExpirationDate()
		{
			if( m_food == null ){ return; }
			// The IsFailure guard makes this run once per food, even though Update calls it every
			// frame after the limit.
			if( m_food.IsFailure() ){ return; }
			EndFinishedAnimation();
			m_food.SetState( CommodityVO.EState.FAILURE );
			AddFoodPrefab();
			CookingProcessFaild();
		}

		private void StartFinishedAnimation()
		{
			m_isFinishEffect = false;
			TurnFlashEffect( m_target, 5.0f, Color.white, FLASH_COLOR, OnFinishTurnFlashEffect, true );
		}

		private void OnFinishTurnFlashEffect()
		{
			if( m_isFinishEffect == true ){ return; }
			float rate = 5.0f;
			// The rate falls as burning nears, e.g. burned time 20 and 15 elapsed gives ratio 0.5
			// and rate 2.5. Near 20 it is clamped up to 0.4.
			float ratio = 1 - ( m_totalTime - m_kitchenVO.GetBurnedTime() * 0.5f ) / ( m_kitchenVO.GetBurnedTime() * 0.5f );
			rate *= ratio;
			rate = Mathf.Clamp( rate, 0.4f, 5.0f );
			TurnFlashEffect( m_target, rate, Color.white, FLASH_COLOR, OnFinishTurnFlashEffect, true );
		}

		private void EndFinishedAnimation()
		{
			m_isFinishEffect = true;
		}

		public override bool ExistFood()
		{
			return ( m_food != null );
		}
	}
}

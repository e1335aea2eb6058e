/*
 * Runs a semi-automatic cooker that cooks on a tap and then pushes the food into linked
 * containers. Releasing a touch on the cooker while it is FREE starts a timed cook. Update adds
 * scaled time each frame and, once the kitchen VO's cook time is passed, FinishCooking offers the
 * food to every AddFoodCookware in m_addTargets. While IsTrouble holds, the state is held at
 * TROUBLE and a repair button is shown; pushing it returns the cooker to FREE. ChangeImage shows
 * one of three image children according to m_state.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;
using Game.VO;
using Game.Lib;

namespace Game.View.CookingParts
{
	public class SemiAutoCookware : BaseCookware {
		[SerializeField]
		private	int			m_foodType;
		// 追加先フードコンテナ.
		[SerializeField]
		private List<GameObject> m_addTargets = new List<GameObject>();
		// 作った場合にセットする食材状態.
		[SerializeField]
		private	CommodityVO.EState	m_foodState		= CommodityVO.EState.PICK_OUT;
		
		/// <summary>
		/// Filled in Start in the same order as m_addTargets; an entry is null when its object has
		/// no AddFoodCookware, and FinishCooking skips those entries.
		/// </summary>
		private List<AddFoodCookware>	m_addTargetSources	= new List<AddFoodCookware>();
		// 経過時間.
		private float				m_time;
		// ステータス.
		private State				m_state;
		// SE用のインデックス.
		private int					m_currentSeIndex	= -1;
		// ノーマル用のゲームオブジェクト.
		private GameObject			m_normal;
		// 調理中用のゲームオブジェクト.
		private GameObject			m_cooking;
		// 確認中用のゲームオブジェクト.
		private GameObject			m_notAvailable;
		// 料理.
		protected	CommodityVO			m_food;

		// ステータスリスト.
		protected enum State {
			FREE,
			MAKING,
			TROUBLE,
			/// <summary>
			/// ChangeImage activates none of the three images for FINISH or TROUBLE.
			/// </summary>
			FINISH,
			NOT_AVAILABLE,
		}
		
		private	void	Awake()
		{
		}
		
		protected	override	void	UpdateKitchenVO()
		{
			SetImages();
		}
		
		
		/**
		 * 画像をセットする.
		 */
		private	void	SetImages() 
		{
			if ( m_normal != null ) {
				Destroy ( m_normal );
			}
			// 通常状態.
			m_normal = CreateCookingGameObject ( GetSemiAutoCookwarePrefabName ( 0 ) );
			SetParent ( m_normal, transform );
			
			if ( m_cooking != null ) {
				Destroy ( m_cooking );
			}
			// 調理中.
			m_cooking = CreateCookingGameObject ( GetSemiAutoCookwarePrefabName ( 1 ) );
			SetParent ( m_cooking, transform );
			
			if ( m_notAvailable != null ) {
				Destroy ( m_notAvailable );
			}
			// 整備中.
			m_notAvailable = CreateCookingGameObject ( GetSemiAutoCookwarePrefabName ( 4 ) );
			SetParent ( m_notAvailable, transform );
			
			// Reapplies visibility so the freshly built images match the current state.
			ChangeImage();
		}
		
		protected	void ChangeImage() {
			SetActive(m_normal, m_state == State.FREE);
			SetActive(m_cooking, m_state == State.MAKING);
			SetActive(m_notAvailable, (m_state == State.NOT_AVAILABLE));
		}
		
		protected	override	void	Start()
		{
			foreach (var add in m_addTargets) {
				m_addTargetSources.Add(add.GetComponent<AddFoodCookware>());
			}
			base.Start();
		}
		
		protected override void Update() {
			base.Update();
			
			if (IsEnoughKitchenLevel() == false) {
				return;
			}
			
			if (IS_START_COOKING == false) {
				return;
			}
			// The trouble check comes before the timer, so cooking time does not advance while in
			// trouble; the repair button is requested every frame.
			if (IsTrouble()) {
				ShowRepairButton();
				
				if (m_state == State.TROUBLE) {
					return;
				}
				m_state = State.TROUBLE;
				return;
			}
			
			if (m_state == State.MAKING) {
				// Example: 0.1 s elapsed with a time scale of 2 adds 0.2. Without a kitchen VO the
				// limit is 0, so the cook finishes on the first frame with positive time.
				m_time += GetElapsedTime() * GameUtils.GetCookingTimeScale();
				var time = m_kitchenVO == null ? 0 : m_kitchenVO.GetCookTime();
				if (m_time > time) {
					FinishCooking();
				}
			}
		}
		
		
		/**
		 * タッチした際の処理.
		 */
		public override void TouchBegan( Vector2 touchPos ) {
			if (IsEnoughKitchenLevel() == false) {
				return;
			}
			if (IS_START_COOKING == false) {
				return;
			}
			if (IsFree() == false) {
				return;
			}
			
			// 料理の生成.
			if (m_food == null) {
				// The food is built only once, on the first touch, and the same object is offered
				// on every later cook.
				m_food = new FoodVO();
				m_food.AddFoodMaster(s_storege.GetCurrentFoodstuff(GetFoodType()));
				m_food.SetRecipeMaster(s_storege.GetRecipe(GetFoodType(), new List<int>()));
				m_food.SetState(m_foodState);
			}
		}
		
		
		/**
		 * タッチが移動中だった場合.
		 */
		public override void TouchMoved(Vector2 touchPos) {
		}
		
		
		/**
		 * タッチが離された際の処理.
		 */
		public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops) {
			if (IsEnoughKitchenLevel() == false) {
				return	false;
			}
			if (IS_START_COOKING == false) {
				return	false;
			}
			if (IsFree() == false) {
				return	false;
			}
			
			// Only the first drop entry is examined; cooking starts only if the release lands on
			// this object.
			foreach (var drop in drops) {
				if (drop != null && drop.transform == transform) {
					StartMaking();
					return true;
				}
				break;
			}
			return	false;
		}
		
		
		/**
		 * 作り始める.
		 */
		protected	void	StartMaking() {
			// Resets the timer, plays the touch sound, then starts the looping processing sound
			// and keeps its index so it can be stopped later.
			OnTouched();
			
			m_time= 0f;
			m_state = State.MAKING;
			ChangeImage();
			
			PlaySe(m_onTouch, false);
			
			// SEを鳴らす
			m_currentSeIndex	= PlaySe ( m_onProcessing, true );
		}
		
		
		/**
		 * 調理が終了した.
		 */
		private void FinishCooking() {
			m_state = State.FREE;
			ChangeImage();
			
			// 追加先.
			foreach ( var add in m_addTargetSources )
			{
				if ( add == null ) continue;
				if ( m_kitchenVO != null )
				{
					// Skips a target with a higher level than the kitchen when both are the same
					// cookware type. Every target not skipped adds one to the cook count, even if
					// CanAdd then fails, so two accepted targets add 2.
					if ( add.GetCookwareLevel() > m_kitchenVO.GetLevel()
					 && GetCookwareType() == add.GetCookwareType() )
					{
						// レベルが高い物に軽いのは追加出来ない.
						continue;
					}
					
					// 調理回数を追加する.
					m_kitchenVO.AddCookCount(1);
				}
				
				if (m_food != null && add.CanAdd(m_food))
				{
					add.AddFood ( m_food );
				}
			}

			// SE停止
			StopSe ( m_currentSeIndex );
			// Clears the index once the loop stops so a later stop call does not target a stale
			// sound.
			m_currentSeIndex = -1;
			PlaySe ( m_onProcessFinish, false );
			
			// 調理終了.
			CookingProcessFinished();
		}
		
		private bool ExistFood() {
			foreach (var add in m_addTargetSources) {
				if (add.ExistFood()) {
					return true;
				}
			}
			return false;
		}
		
		protected	override	void	OnPushRepairButton() {
			base.OnPushRepairButton ();
			// Repair returns the cooker to FREE and silences it; the timer is left as it is,
			// because StartMaking resets it.
			m_state = State.FREE;
			StopSe ( m_currentSeIndex );
			m_currentSeIndex = -1;
			ChangeImage();
		}
		
		protected	bool	IsFree() {
			return (m_state == State.FREE);
		}
		
		protected	bool	IsMaking() {
			return (m_state == State.MAKING);
		}
		
		protected bool IsNotAvailable() {
			return (m_state == State.NOT_AVAILABLE);
		}
		
		protected	int	GetFoodType() {
			return	m_foodType;
		}

		protected void SetState(State value) {
			m_state = value;
		}
	}
}

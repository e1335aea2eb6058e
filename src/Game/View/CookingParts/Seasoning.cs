/*
 * Acts as a draggable source of one food type: touching it spawns a drag object for the current
 * foodstuff, and dropping that object on a cookware that accepts it hands the foodstuff over.
 * TouchBegan caches the foodstuff master and records the finger and drag-object start positions.
 * TouchMoved uses those recorded positions to follow the finger, and OnEndedAnimation uses them to
 * send a rejected drop back to where it started. TouchBegan also shows an enlarged clone of the
 * food sprite, which DisposeScaleObject shrinks and removes on release or roll-out.
 * UpdateKitchenVO rebuilds the displayed food container each time kitchen data changes.
 */
using UnityEngine;
using Core;
using Game.Lib;
using Game.Common;
using Game.VO;
using Game.View.Common;
using System.Collections.Generic;

namespace Game.View.CookingParts
{
	/**
	 * 材料が入っている調味料.
	 */
	public class Seasoning : BaseCookware {
		// 種類.
		[SerializeField]
		protected	int			m_foodType;
		
		// 材料エフェクト用.
		private	GameObject	m_emptyCookware;
		private	GameObject	m_cookwareEffect;
		/// <summary>
		/// Enlarged sprite clone shown while touched; at most one exists, and DisposeScaleObject
		/// clears this reference before the clone is actually destroyed.
		/// </summary>
		private GameObject	m_scaleObject;
		/// <summary>
		/// Rebuilt on every UpdateKitchenVO; ScaleAndFadeOut copies its first child sprite.
		/// </summary>
		private	GameObject	m_foodContainer;
		
		// タッチした際のタッチオブジェクト座標.
		private Vector3 m_touchTargetDefaultPos = Vector3.zero;
		// マスター情報.
		protected FoodstuffMasterVO m_foodstuffMasterVO = null;
		/// <summary>
		/// Finger position at TouchBegan; TouchMoved measures the drag as the offset from this
		/// point.
		/// </summary>
		private	Vector2		m_touchStratPos			= Vector2.zero;
		
		
		protected override void Start() {
			base.Start();
		}
		
		protected override void Update() {
			base.Update();
		}
		
		protected override void UpdateKitchenVO() {
			SetImage();
		}
		
		
		/**
		 * 画像をセットする.
		 */
		private void SetImage() {
			// The old container is destroyed first so repeated kitchen updates do not stack copies
			// under this object.
			if (m_foodContainer != null) {
				Destroy(m_foodContainer);
			}
			m_foodContainer = CreateFoodContainer();
			
			if (m_foodContainer == null) {
				return;
			}
			
			m_foodContainer.transform.localPosition = Vector3.zero;
			m_foodContainer.transform.localScale = Vector3.one;
			
			// Copies this object's sort order and layer onto the new container so it draws at the
			// same depth; skipped if there is no SpriteRenderer.
			SpriteRenderer targetRender = gameObject.GetComponent<SpriteRenderer>();
			if (targetRender != null) {
				UnityUtils.ChangeOrderInLayers(m_foodContainer, targetRender.sortingOrder);
				UnityUtils.ChangeSortingLayers(m_foodContainer, targetRender.sortingLayerName, false);
			}
		}
		
		protected virtual GameObject CreateFoodContainer() {
			return	Game.Assets.AssetBundlesStorehouse.GetInstance.GetGameObject(GetFoodContainerPrefabName(m_foodType), transform);
		}
		
		/**
		 * タッチされた瞬間.
		 */
		public override void TouchBegan( Vector2 touchPos ) {
			if (IsEnoughKitchenLevel() == false) {
				return;
			}
			
			// The master is looked up only on the first touch and reused afterwards.
			if (m_foodstuffMasterVO == null) {
				m_foodstuffMasterVO = s_storege.GetCurrentFoodstuff(m_foodType);
			}
			
			if (m_foodstuffMasterVO == null) {
				return;
			}

			// The drag object spawns at the finger plus the master's offset; for example, a touch
			// at (100,200) with offset (0,50) spawns it at (100,250).
			CreateTouchObject( GetDragPrefabPath(), touchPos + m_foodstuffMasterVO.GetDragOffset(), m_foodstuffMasterVO.GetDragScale());
			if (m_touchObject != null) {
				m_touchStratPos			= touchPos;
				// Stores where the object actually ended up, which is the base position for
				// dragging and the return target on a failed drop.
				m_touchTargetDefaultPos	= m_touchObject.transform.position;
				
				TouchEffect();
				
				PlaySe( m_onPickup, false );
			}
		}

		protected virtual string	GetDragPrefabPath()
		{
			if (m_foodstuffMasterVO == null) {
				return	string.Empty;
			}
			return	m_foodstuffMasterVO.GetDragPrefabName();
		}

		/**
		 * タッチした際の演出.
		 */
		private void TouchEffect() {
			ScaleAndFadeOut();
		}

		/**
		 * スケールを大きくしながらフェードアウトした図形を出す.
		 */
		private void ScaleAndFadeOut() {
			// Removes any earlier clone at once so repeated touches leave only one.
			if (m_scaleObject != null) {
				Destroy(m_scaleObject);
				m_scaleObject = null;
			}
			
			if (m_foodContainer == null) {
				return;
			}
			
			SpriteRenderer spriteRenderer = m_foodContainer.GetComponentInChildren<SpriteRenderer>();
			m_scaleObject = Instantiate(new GameObject(), Vector3.zero, Quaternion.identity) as GameObject;
			if (m_scaleObject == null) {
				return;
			}
			
			m_scaleObject.transform.SetParent(transform);
			m_scaleObject.transform.localPosition = Vector3.zero;
			
			SpriteRenderer cloneSpriteRenderer = m_scaleObject.AddComponent<SpriteRenderer>();
			UnityUtils.CloneSpriteRenderer(spriteRenderer, cloneSpriteRenderer);
			// The clone goes to the "TouchObject" layer and then scales to twice its size over 0.3
			// seconds.
			cloneSpriteRenderer.sortingLayerName = "TouchObject";
			
			iTween.ScaleTo(m_scaleObject, new Vector3(2f, 2f, 1f), 0.3f);
		}

		
		/**
		 * タッチオブジェクトを大きくする.
		 */
		private void ScaleTouchObject() {
			m_touchObject.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
		}
		
		
		/**
		 * タッチオブジェクトを移動する.
		 */
		private void MoveTouchObject() {
			m_touchObject.transform.position += new Vector3(0.0f, 60f, 0.0f);
		}
		
		
		/**
		 * タッチオブジェクトの移動オフセット値を変更する.
		 */
		private void ChangeTouchObjectOffset() {
		}
		
		
		/**
		 * 大きさを大きい⇒通常にする
		 */
		private void ScaleBigToSmall() {
			SpriteRenderer	objectRenderer	= gameObject.GetComponent<SpriteRenderer>();
			GameObject		effect			= Instantiate(new GameObject(), Vector3.zero, Quaternion.identity) as GameObject;
			if ( effect == null ) return;
			
			// エフェクトを親とくっつける.
			effect.transform.SetParent ( transform );
			effect.transform.localPosition = Vector3.zero;
			
			SpriteRenderer effectRenderer = effect.AddComponent<SpriteRenderer>();
			UnityUtils.CloneSpriteRenderer(objectRenderer, effectRenderer);
			effectRenderer.sortingLayerName	= "Effect";
			
			// 個人エフェクトをセットする.
			Effect emitter = effect.AddComponent<Effect>();
			emitter.SetEffectTime(0.5f);
			
			iTween.ScaleTo(effect, new Vector3(2.0f, 2.0f, 1.0f), 0.2f);
			iTween.FadeTo(effect, 0f, 0.5f);
			iTween.ScaleTo(effect, iTween.Hash("x", 1.0f, "y", 1.0f, "delay", 0.2f));
		}
		
		
		/**
		 * からのフライパンを表示する.
		 */
		private void EmptyCookware() {
			SpriteRenderer	objectRenderer	= gameObject.GetComponent<SpriteRenderer>();
			
			objectRenderer.enabled = false;
			
			m_emptyCookware = CreateCookingGameObject("Prefab/Stage/Pizza/EmptyParts/Empty_Cookware_0" + m_foodstuffMasterVO.GetBaseType());
			m_emptyCookware.transform.SetParent(this.transform);
			m_emptyCookware.transform.localScale = Vector3.one;
			m_emptyCookware.transform.localPosition = Vector3.zero;
		}
		
		
		/**
		 * エフェクトを表示する.
		 */
		private void ShowEffect() {
			m_cookwareEffect = CreateCookingGameObject("Prefab/Stage/Pizza/EmptyParts/TouchEffect");
			m_cookwareEffect.transform.SetParent(this.transform);
			m_cookwareEffect.transform.localScale = Vector3.one;
			m_cookwareEffect.transform.localPosition = Vector3.zero;
		}
		
		
		/**
		 * タッチが移動された際の処理.
		 */
		public override void TouchMoved(Vector2 touchPos) {
			if (m_touchObject != null) {
				// Moves by the finger's offset from the start, keeping depth. Example: default
				// (100,250), start (100,200), now (130,180) gives (130,230).
				m_touchObject.transform.position = new Vector3(
					m_touchTargetDefaultPos.x - (m_touchStratPos.x - touchPos.x),
					m_touchTargetDefaultPos.y - (m_touchStratPos.y - touchPos.y),
					m_touchTargetDefaultPos.z);
			}
		}
		
		
		/**
		 * タッチが離された際の処理.
		 */
		public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops ) {
			// Null here means TouchBegan returned early, so there is nothing to drop.
			if (m_touchObject == null) {
				return false;
			}

			bool result = false;
			AddFoodCookware addFoodCookware = null;
			// Drops are scanned in order and the scan stops at this object itself. The first
			// AddFoodCookware whose CanAdd passes gets exactly one AddFoodstuff call, and its
			// return value becomes the result.
			foreach (GameObject drop in drops) {
				if (drop == null) continue;
				
				// 自分に当たったら終了.
				if (drop.transform == transform) break;
				
				addFoodCookware = drop.GetComponent<AddFoodCookware>();
				if (addFoodCookware != null && addFoodCookware.CanAdd(m_foodstuffMasterVO)) {
					result = addFoodCookware.AddFoodstuff(m_foodstuffMasterVO);
					break;
				}
			}
			
			// 追加に成功した場合.
			if (result) {
				// 指定にあったらドロップした時の処理.
				DisposeTouchObject();
				
				// Success path: the drag object is disposed instead of animated back, then the
				// pass and accept hooks run.
				PlaySe(m_onDrop, false);
				
				// 通過した.
				PassedCommodity();
				// 受け取った.
				AcceptedCommodity(addFoodCookware);
			} else {
				// 失敗した場合.
				// 失敗した.
				OnEndedAnimation(touchPos);
			}
			
			// This cleanup and the disposal of the scale clone run on both success and failure.
			if (m_emptyCookware != null) {
				Destroy(m_emptyCookware);
			}
	
			if (m_cookwareEffect != null) {
				Destroy(m_cookwareEffect);
			}
			
			DisposeScaleObject();
			
			return	result;
		}
		
		
		/**
		 * 通行した時の処理.
		 */
		public override void Rollover(GameObject currentTarget) {
		}
		
		
		/**
		 * 離れた時の処理.
		 */
		public override void Rollout() {
			// Leaving the object shrinks the touch clone away the same way a release does.
			DisposeScaleObject();
		}
		
		
		/**
		 * スケールオブジェクトを破棄する.
		 */
		private void DisposeScaleObject() {
			// The clone shrinks to unit scale and fades out over 0.3 seconds and is destroyed
			// after the same delay. The field is cleared at once so a new touch creates a fresh
			// clone.
			if (m_scaleObject != null) {
				iTween.ScaleTo(m_scaleObject, Vector3.one, 0.3f);
				iTween.FadeTo(m_scaleObject, 0f, 0.3f);
				DelayAndDestroy(0.3f, m_scaleObject);
				m_scaleObject = null;
			}
		}
		
		/**
		 * 終了時のアニメーション.
		 */
		private void OnEndedAnimation( Vector2 touchPos )
		{
			if ( m_foodstuffMasterVO == null ) {
				return;
			}
			
			// Animates from the finger position plus the drag offset back to the recorded start
			// position; nothing happens if no master was cached.
			StartEndedTouchAnimation ( touchPos + m_foodstuffMasterVO.GetDragOffset(), m_touchTargetDefaultPos );
		}
		
		
		/**
		 * 食材を保持する箱か.
		 */
		public override bool IsFoodContainer() {
			return true;
		}

		/**
		 * キッチンVOの種類を返す.
		 */
		public override int GetKitchenVoType() {
			// The food type doubles as this part's kitchen VO type.
			return m_foodType;
		}
		
		/**
		 * 食材を返す.
		 */
		public override FoodstuffMasterVO	GetFoodstuff()
		{
			return	m_foodstuffMasterVO;
		}
	}
}

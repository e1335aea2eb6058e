/*
 * Displays one upgrade as a panel in a scrolling list, with a compact normal view and an enlarged
 * pickup view that has per-category parameters, images and prices. SetUpgrade stores the upgrade
 * and calls UpdatePanel, which rebuilds both views from prefabs, picks the max, locked-bonus,
 * construction or priced state, and adds construction timers for interiors. Pickup and Pickout
 * tween the layout width between one and two times its default, and SetOrderScale scales the panel
 * and cross-fades the two groups. Shop progress and shop master must be registered before
 * SetUpgrade, because locked-bonus checks and unlock prices read them. Listeners are stored
 * through setters and called from the button handlers, and touch events are forwarded to
 * m_scrollRect.
 */
using Core;
using Game.Common;
using Game.VO;
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Assets;

namespace Game.View.UpgradeParts {

	/// <summary>
	/// スクロールするアップグレードのパネル.
	/// </summary>
	public class ScrollPanel : BaseView {

		/// <summary>
		/// アセットバンドル名.
		/// </summary>
		private const string ASSETBUNDLE_NAME = "upgrade_common";

		#region SerializeField
		/// <summary>
		/// パネルのレイアウト.
		/// </summary>
		[SerializeField] LayoutElement m_layout = null;

		/// <summary>
		/// パネル.
		/// </summary>
		[SerializeField] RectTransform m_panel = null;

		/// <summary>
		/// 選択していない画像の位置.
		/// </summary>
		[SerializeField] GameObject m_imagePositionNormal = null;

		/// <summary>
		/// 選択していないパラメータ一覧の親.
		/// </summary>
		[SerializeField] GameObject m_normalParamsParent = null;

		/// <summary>
		/// 選択していない時の名前テキスト.
		/// </summary>
		[SerializeField] UnityEngine.UI.Text m_nameTextNormal = null;

		/// <summary>
		/// 選択していない時のタイマー.
		/// </summary>
		[SerializeField] GameObject m_normalTimerParent = null;

		/// <summary>
		/// 選択していない時の価格.
		/// </summary>
		[SerializeField] GameObject m_priceParentNormal = null;

		/// <summary>
		/// 選択していない時のコイン込み価格のテキスト.
		/// </summary>
		[SerializeField] Text m_pricesCoinTextNormal = null;

		/// <summary>
		/// 選択していない時のジェム込み価格のテキスト.
		/// </summary>
		[SerializeField] Text m_pricesGemTextNormal = null;

		/// <summary>
		/// 選択していない時のコイン込み価格の親.
		/// </summary>
		[SerializeField] GameObject m_pricesParentNormal = null;

		/// <summary>
		/// 選択していない時の単独コイン価格のテキスト.
		/// </summary>
		[SerializeField] Text m_priceCoinTextNormal = null;

		/// <summary>
		/// 選択していない時の単独コイン価格の親.
		/// </summary>
		[SerializeField] GameObject m_priceCoinParentNormal = null;

		/// <summary>
		/// 選択していない時の単独ジェム価格のテキスト.
		/// </summary>
		[SerializeField] Text m_priceGemTextNormal = null;

		/// <summary>
		/// 選択していない時の単独ジェム価格の親.
		/// </summary>
		[SerializeField] GameObject m_priceGemParentNormal = null;

		/// <summary>
		/// 選択していない時のロック.
		/// </summary>
		[SerializeField] GameObject m_lockParentNormal = null;

		/// <summary>
		/// 選択していない時のコンプリート.
		/// </summary>
		[SerializeField] GameObject m_completeParentNormal = null;

		/// <summary>
		/// 選択していない時のアイコンの親.
		/// </summary>
		[SerializeField] List<GameObject> m_iconParentsNormal = null;

		/// <summary>
		/// 選択していない時のスター背景の親.
		/// </summary>
		[SerializeField] GameObject m_levelIconBgParentNormal = null;

		/// <summary>
		/// 選択していない時のスター.
		/// </summary>
		[SerializeField] List<GameObject> m_levelIconParentsNormal = null;

		/// <summary>
		/// 選択時のパラメータ一覧の親.
		/// </summary>
		[SerializeField] GameObject m_pickupParamsParent = null;

		/// <summary>
		/// 選択時の画像の位置の親.
		/// </summary>
		[SerializeField] GameObject m_imagesParent = null;

		/// <summary>
		/// 選択時の現在画像の位置.
		/// </summary>
		[SerializeField] GameObject m_currentImagePosition = null;

		/// <summary>
		/// 選択時の次画像の位置.
		/// </summary>
		[SerializeField] GameObject m_nextImagePosition = null;

		/// <summary>
		/// 選択時のセンター画像の位置の親.
		/// </summary>
		[SerializeField] GameObject m_centerImagesParent = null;

		/// <summary>
		/// 選択時のセンター画像の位置.
		/// </summary>
		[SerializeField] GameObject m_centerImagePosition = null;

		/// <summary>
		/// 選択時の名前テキスト.
		/// </summary>
		[SerializeField] Text m_nameText = null;

		/// <summary>
		/// 選択時の星背景の親.
		/// </summary>
		[SerializeField] GameObject m_levelIconBgParent = null;

		/// <summary>
		/// 選択時の星の親.
		/// </summary>
		[SerializeField] List<GameObject> m_levelIconParents = null;

		/// <summary>
		/// 選択時のコイン込み価格のテキスト.
		/// </summary>
		[SerializeField] Text m_pricesCoinText = null;

		/// <summary>
		/// 選択時のジェム込み価格のテキスト.
		/// </summary>
		[SerializeField] Text m_pricesGemText = null;

		/// <summary>
		/// 選択時のコイン込み価格の親.
		/// </summary>
		[SerializeField] GameObject m_pricesParent = null;

		/// <summary>
		/// 選択時の単独コイン価格のテキスト.
		/// </summary>
		[SerializeField] Text m_priceCoinText = null;

		/// <summary>
		/// 選択時の単独コイン価格の親.
		/// </summary>
		[SerializeField] GameObject m_priceCoinParent = null;

		/// <summary>
		/// 選択時のEXP.
		/// </summary>
		[SerializeField] GameObject m_expIconParent = null;

		/// <summary>
		/// 選択時のexpテキスト.
		/// </summary>
		[SerializeField] Text m_expText = null;

		/// <summary>
		/// 選択時の工事時間無しでのジェム購入価格テキスト.
		/// </summary>
		[SerializeField] Text m_noTimeUpgradePriceGemText = null;

		/// <summary>
		/// 選択時のタイマーの親.
		/// </summary>
		[SerializeField] GameObject m_timerParent = null;

		/// <summary>
		/// 選択時の値段.
		/// </summary>
		[SerializeField] GameObject m_priceParent = null;

		/// <summary>
		/// 選択時に工事時間無しでのジェム購入.
		/// </summary>
		[SerializeField] GameObject m_noTimeUpgradeParent = null;

		/// <summary>
		/// 選択時のコンプリート.
		/// </summary>
		[SerializeField] GameObject m_completeParent = null;

		/// <summary>
		/// 選択時のロック.
		/// </summary>
		[SerializeField] GameObject m_lockParent = null;

		/// <summary>
		/// 選択時の各パラメータ.
		/// </summary>
		[SerializeField] List<GameObject> m_paramParents = null;

		/// <summary>
		/// 選択時のパラメータテキスト用の親.
		/// </summary>
		[SerializeField] List<GameObject> m_paramTextParents = null;

		/// <summary>
		/// 選択時のアイコン.
		/// </summary>
		[SerializeField] List<GameObject> m_iconParents = null;

		/// <summary>
		/// 選択時の説明文の親.
		/// </summary>
		[SerializeField] List<GameObject> m_descriptionParents = null;

		/// <summary>
		/// 選択時の説明文.
		/// </summary>
		[SerializeField] List<LocalizeText> m_descriptionTexts = null;

		/// <summary>
		/// 選択時の現在のパラメータ用のテキスト.
		/// </summary>
		[SerializeField] List<Text> m_currentParamTexts = null;

		/// <summary>
		/// 選択時の次のパラメータ用のテキスト.
		/// </summary>
		[SerializeField] List<Text> m_nextParamTexts = null;

		/// <summary>
		/// 選択時の中央に出すテキスト.
		/// </summary>
		[SerializeField] List<Text> m_centerTexts = null;

		/// <summary>
		/// 選択時のパラメータ1列目の鍵アイコンを表示する位置.
		/// </summary>
		[SerializeField] GameObject m_lockIconParent = null;

		/// <summary>
		/// 選択時のアンロック状態でのパラメータ.
		/// </summary>
		[SerializeField] GameObject m_unlockParamParent = null;

		/// <summary>
		/// 選択時のアンロック状態でのジェム購入価格テキスト.
		/// </summary>
		[SerializeField] Text m_unlockPriceGemText = null;

		/// <summary>
		/// 選択時のアンロック状態での現在のボーナスアイテム所持数.
		/// </summary>
		[SerializeField] Text m_bonusItemCountText = null;

		/// <summary>
		/// 選択時のチャージボタン.
		/// </summary>
		[SerializeField] Button m_chargeButton = null;
        #endregion SerializeField

        /// <summary>
        /// アップグレード画像.
        /// </summary>
        private GameObject m_upgradeImage = null;

		/// <summary>
		/// 現在画像.
		/// </summary>
		private GameObject m_currentImage = null;

		/// <summary>
		/// センター画像.
		/// </summary>
		private GameObject m_centerImage = null;

		/// <summary>
		/// 次画像.
		/// </summary>
		private GameObject m_nextImage = null;

		/// <summary>
		/// 情報.
		/// </summary>
		private UpgradeVO m_upgrade = null;

		/// <summary>
		/// 選択時のアクション.
		/// </summary>
		private Action<GameObject> m_onSelect = null;

		/// <summary>
		/// アップグレードするときのアクション.
		/// </summary>
		private Action<UpgradeVO> m_onUpgrade = null;

		/// <summary>
		/// アップグレードが終わったときのアクション.
		/// </summary>
		private Action<UpgradeVO, ScrollPanel> m_upgradeFinish = null;

		/// <summary>
		/// チャージボタンを押したときのアクション.
		/// </summary>
		private Callback m_onCharge = null;

		/// <summary>
		/// スクロールしているリストビュー.
		/// </summary>
		private ScrollRect m_scrollRect = null;

		/// <summary>
		/// タイマー.
		/// </summary>
		private GameObject m_timer = null;

		/// <summary>
		/// 通常時のタイマー.
		/// </summary>
		private GameObject m_timerNormal = null;

		/// <summary>
		/// 通常時の幅.
		/// </summary>
		private float m_defaultMinWidth = 0f;

		/// <summary>
		/// 通常時の高さ.
		/// </summary>
		private float m_defaultHeight = 0f;


		/// <summary>
		/// ピックアップしているかどうか.
		/// </summary>
		private bool m_isPickup = false;


		/// <summary>
		/// ショップ進捗情報.
		/// </summary>
		private ShopProgressVO m_shopProgress = null;

		/// <summary>
		/// ショップマスター情報.
		/// </summary>
		private ShopMasterVO m_shopMaster = null;

		/// <summary>
		/// パネルを取得.
		/// </summary>
		public static GameObject Build() {
			// Looks up the panel prefab by path in the upgrade_common bundle; no upgrade or
			// listener is set here, so callers register them on the result.
			return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Upgrade/Common/Upgread_interia_frame", ASSETBUNDLE_NAME);
		}

		/// <summary>
		/// 起動時の処理.
		/// </summary>
		void Awake() {
			// GetComponentInChildren checks this object first and then its active children, so
			// only the first Button found is wired to OnSelect.
			UnityEngine.UI.Button button = transform.GetComponentInChildren<Button>();
			if (button != null) {
				button.onClick.AddListener(OnSelect);
			}
			// The default width and height are taken before any tween runs; Pickup targets twice
			// this width and SetOrderScale divides by it, so it must be nonzero.
			if (m_layout != null) {
				m_defaultMinWidth = m_layout.minWidth;
			}
			if (m_panel != null) {
				m_defaultHeight = m_panel.sizeDelta.y;
			}
			// Starts in the normal state (normal group opaque, pickup group transparent and
			// inactive), which matches scale 1 in SetOrderScale; the alpha is set before
			// deactivating because SetOrderAlpha skips inactive objects.
			SetOrderAlpha(1f, m_normalParamsParent);
			SetOrderAlpha(0f, m_pickupParamsParent);
			SetActive(m_pickupParamsParent, false);
		}

		/// <summary>
		/// 情報を登録.
		/// </summary>
		public void SetUpgrade(UpgradeVO vo) {
			// A null upgrade is stored but leaves the current visuals as they are.
			m_upgrade = vo;
			if (m_upgrade == null) {
				return;
			}
			UpdatePanel();
		}

		/// <summary>
		/// 選択時のアクションを登録.
		/// </summary>
		public void SetOnSelect(Action<GameObject> value) {
			m_onSelect = value;
		}

		/// <summary>
		/// アップグレードしたときのアクションを登録.
		/// </summary>
		public void SetOnUpgrade(Action<UpgradeVO> value) {
			m_onUpgrade = value;
		}

		/// <summary>
		/// アップグレードが終わったときのアクションを登録.
		/// </summary>
		public void SetUpgradeFinish(Action<UpgradeVO, ScrollPanel> value) {
			m_upgradeFinish = value;
		}

		/// <summary>
		/// デフォルトのminWidthを取得.
		/// </summary>
		public float GetDefaultMinWidth() {
			return m_defaultMinWidth;
		}

		/// <summary>
		/// 現在のポジションXを取得.
		/// </summary>
		public float GetCurrentPosX() {
			// World-space x, so it changes while the list scrolls.
			return m_panel.position.x;
		}

		/// <summary>
		/// コードを取得.
		/// </summary>
		public int GetArticleCode() {
			// -1 means no upgrade has been set.
			if (m_upgrade == null) {
				return -1;
			}
			return m_upgrade.GetArticleCode();
		}

		/// <summary>
		/// アップグレードの順番を取得.
		/// </summary>
		public int GetUpgradeOrder() {
			// Has no null guard, so SetUpgrade must have been given a non-null upgrade first.
			return m_upgrade.GetUpgradeOrder();
		}

		/// <summary>
		/// ピックアップ.
		/// </summary>
		public void Pickup() {
			//ValueTo停止.
			m_isPickup = true;
			// Stopping the running ValueTo keeps an unfinished Pickout tween from pulling the
			// width back down during this one.
			iTween.Stop(gameObject, "ValueTo");
			if (m_layout == null) {
				return;
			}

			// The pickup group appears at once and the normal group is hidden after 0.2 s, the
			// tween length, so both stay visible while their alphas cross-fade; the delayed lambda
			// reads m_isPickup when it runs, so a Pickout within 0.2 s wins.
			SetActive(m_pickupParamsParent, m_isPickup);

			DelayAndRun(0.2f, () => {
				SetActive(m_normalParamsParent, !m_isPickup);
			}, true);

			// iTween calls SetOrderScale by name on every update, so renaming that method breaks
			// the animation without a compile error.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", m_layout.minWidth,
				"to", m_defaultMinWidth * 2f,
				"time", 0.2f,
				"onupdate", "SetOrderScale"
			));
			// Renumbers the sprite sorting orders so that sprites in the newly activated group are
			// included.
			SortOrder();
		}

		/// <summary>
		/// ピックアウト.
		/// </summary>
		public void Pickout() {
			// Mirrors Pickup: the normal group is reactivated at once and the pickup group is
			// hidden after the 0.2 s shrink; unlike Pickup, this happens before the m_layout null
			// check.
			m_isPickup = false;
			SetActive(m_normalParamsParent, !m_isPickup);

			DelayAndRun(0.2f, () => {
				SetActive(m_pickupParamsParent, m_isPickup);
			}, true);
			//ValueTo停止.
			iTween.Stop(gameObject, "ValueTo");
			if (m_layout == null) {
				return;
			}
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", m_layout.minWidth,
				"to", m_defaultMinWidth,
				"time", 0.2f,
				"onupdate", "SetOrderScale"
			));
			SortOrder();
		}

		/// <summary>
		/// スケール変更.
		/// </summary>
		private void SetOrderScale(float size) {
			if (m_layout == null || m_panel == null) {
				return;
			}
			m_layout.minWidth = size;
			// Example: default width 100 tweened to 150 gives scale 1.5 and moves the panel up by
			// half its default height times 0.5.
			float scale = size / m_defaultMinWidth;
			m_panel.localScale = new Vector2(scale, scale);
			m_panel.localPosition = new Vector3(m_panel.localPosition.x, m_defaultHeight * 0.5f * (scale - 1f), m_panel.localPosition.z);


			// The alphas cross at the ends of the tween range: scale 1 gives normal 1 and pickup
			// 0, scale 2 gives normal 0 and pickup 1, and 1.5 gives 0.5 to each.
			SetOrderAlpha(2f - scale, m_normalParamsParent);
			SetOrderAlpha(scale - 1f, m_pickupParamsParent);
		}

		/// <summary>
		/// フェードイン、フェードアウト.
		/// </summary>
		public void Fade(bool isFadeIn) {
			// The start alpha is applied at once so no frame shows the old alpha before the first
			// tween update; the fade lasts 0.3 s.
			SetAlpha(isFadeIn ? 0f : 1f);

			iTween.ValueTo(gameObject, iTween.Hash(
				"from", isFadeIn ? 0f : 1f,
				"to", isFadeIn ? 1f : 0f,
				"time", 0.3f,
				"onupdate", "SetAlpha"
			));
		}

		/// <summary>
		/// アルファ値を設定.
		/// </summary>
		public void SetAlpha(float value) {
			// Public and single-argument because iTween calls it by name as the Fade onupdate
			// target; it affects every active renderer under the panel.
			SetOrderAlpha(value, gameObject);
		}

		/// <summary>
		/// 配下のスプライトレンダーのアルファ設定.
		/// </summary>
		private void SetOrderAlpha(float alpha, GameObject go) {
			if (go == null) {
				return;
			}

			// Only the alpha channel is replaced and RGB is kept; GetComponentsInChildren skips
			// inactive objects, so a hidden group keeps its previous alpha.
			SpriteRenderer[] spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer renderer in spriteRenderers) {
				var color = renderer.color;
				color.a = alpha;
				renderer.color = color;
			}

			// UI graphics are faded through their CanvasRenderer colour, which leaves each
			// Graphic's own color value unchanged.
			CanvasRenderer[] canvasRenderers = go.GetComponentsInChildren<CanvasRenderer>();
			foreach(CanvasRenderer renderer in canvasRenderers) {
				var color = renderer.GetColor();
				color.a = alpha;
				renderer.SetColor(color);
			}
		}

		/// <summary>
		/// パネルを更新.
		/// </summary>
		public void UpdatePanel() {
			// Both views are rebuilt before the charge button and timers are handled; hiding both
			// timers first means that only an interior still under construction shows a timer
			// afterwards.
			SetNormalParam();
			SetPickupParam();
			SetChargeButton();
			SetActive(m_timer, false);
			SetActive(m_timerNormal, false);

			if (m_upgrade.IsInterior()) {
				// The cast relies on IsInterior being true only for InteriorVO instances.
				InteriorVO vo = (InteriorVO)m_upgrade;
				if (vo.IsConstruction()) {
					AddTimer(vo);
				}
			}
			// Sorting runs last so the prefabs and timers just created receive orders.
			SortOrder();
		}

		/// <summary>
		/// ソート.
		/// </summary>
		private void SortOrder() {
			// Each active sprite gets the UI layer and consecutive orders from 1000 in hierarchy
			// order; with three sprites they get 1000 to 1002, the counter ends at 1003, and both
			// timers get 1004 so they draw above every sprite.
			String sortingLayerName = "UI";
			int sortingOrder = 1000;
			SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer item in spriteRenderers) {
				item.sortingLayerName = sortingLayerName;
				item.sortingOrder = sortingOrder;
				sortingOrder++;
			}
			UnityUtils.ChangeSortingLayer(m_timer, sortingLayerName);
			UnityUtils.ChangeSortingOrder(m_timer, sortingOrder + 1);
			UnityUtils.ChangeSortingLayer(m_timerNormal, sortingLayerName);
			UnityUtils.ChangeSortingOrder(m_timerNormal, sortingOrder + 1);
		}

		/// <summary>
		/// タイマーを追加.
		/// </summary>
		private void AddTimer(InteriorVO vo) {
			// Each view gets its own timer on the same interior, and both report to FinishUpgrade.
			m_timerNormal = AddTimer(m_normalTimerParent, vo, FinishUpgrade);
			m_timer = AddTimer(m_timerParent, vo, FinishUpgrade);
		}

		/// <summary>
		/// タイマーを追加.
		/// </summary>
		private GameObject AddTimer(GameObject parent, InteriorVO vo, Callback callback) {
			// Returns null if the prefab can't be placed; a timer without a Timer component is
			// returned unwired and never calls FinishUpgrade.
			GameObject timer = SetPrefab("Prefab/Upgrade/UpgradeTimer", parent, false);
			if (timer == null) {
				return null;
			}
			Timer timerParts = timer.GetComponent<Timer>();
			if (timerParts == null) {
				return timer;
			}
			timerParts.SetOnInteriorVO(vo);
			timerParts.SetFinish(callback);
			return timer;
		}

		/// <summary>
		/// アップグレード完了して工事時間が終わったとき.
		/// </summary>
		private void FinishUpgrade() {
			// Hides both timers, then notifies the finish listener only while the upgrade is still
			// an interior under construction.
			SetActive(m_timer, false);
			SetActive(m_timerNormal, false);

			if (m_upgrade.IsInterior() == false) {
				return;
			}
			InteriorVO vo = (InteriorVO)m_upgrade;
			if (vo.IsConstruction() && m_upgradeFinish != null) {
				m_upgradeFinish(m_upgrade, this);
			}
		}

		/// <summary>
		/// タップし始めた.
		/// </summary>
		public void OnTouchBegin(BaseEventData eventData) {
			// Forwards the panel's own pointer events to the list's ScrollRect so that a drag that
			// starts on a panel still scrolls the list; the as cast gives null for events that are
			// not pointer events.
			m_scrollRect.OnBeginDrag(eventData as PointerEventData);
		}

		/// <summary>
		/// タップ終了.
		/// </summary>
		public void OnTouchEnd(BaseEventData eventData) {
			m_scrollRect.OnEndDrag(eventData as PointerEventData);
		}

		/// <summary>
		/// タップ中.
		/// </summary>
		public void OnTouchMove(BaseEventData eventData) {
			m_scrollRect.OnDrag(eventData as PointerEventData);
		}

		/// <summary>
		/// 選択したとき.
		/// </summary>
		private void OnSelect() {
			// Passes this panel's GameObject so the listener can tell which panel was tapped.
			PlaySe(SoundManager.Se.Tap);
			SafePerform(m_onSelect, gameObject);
		}

		/// <summary>
		/// アップグレードボタンを押したとき.
		/// </summary>
		public void OnUpgrade() {
			PlaySe(SoundManager.Se.Tap);
			// Only plays the sound and passes the current upgrade to the listener; this panel
			// changes no state itself.
			SafePerform(m_onUpgrade, m_upgrade);
		}

		/// <summary>
		/// コインチャージボタンの表示処理.
		/// </summary>
		private void SetChargeButton() {
			if (m_chargeButton == null) {
				return;
			}
			if (m_upgrade == null) {
				return;
			}
			// Shown only for an unlocked bonus upgrade; it stays hidden when no shop progress is
			// registered.
			m_chargeButton.gameObject.SetActive(IsShowBonus());
		}

		/// <summary>
		/// ボーナスを表示するかどうか.
		/// </summary>
		private bool IsShowBonus() {
			// IsShowBonus is true only for unlocked bonuses and IsLockedBonus only for locked
			// ones; both are false when m_shopProgress is null.
			if (m_upgrade == null) {
				return false;
			}
			if (m_shopProgress == null) {
				return false;
			}
			if (m_shopProgress.IsLockedBonus()) {
				return false;
			}
			return m_upgrade.IsBonus();
		}

		/// <summary>
		/// 回数無料更新ボタンのアクションを登録.
		/// </summary>
		public void SetOnCharge(Callback value) {
			// The button calls OnCharge, which reads m_onCharge at click time, so a later
			// SetOnCharge replaces the callback it runs.
			m_onCharge = value;
			SetButtonListener(m_chargeButton, OnCharge);
		}

		/// <summary>
		/// 回数無料更新が押されたとき
		/// </summary>
		private void OnCharge() {
			PlaySe(SoundManager.Se.Tap);
			SafePerform(m_onCharge);
		}


		/// <summary>
		/// ショップ進捗を登録.
		/// </summary>
		public void SetShopProgress(ShopProgressVO value) {
			// Doesn't refresh the panel; set it before SetUpgrade, or call UpdatePanel afterwards.
			m_shopProgress = value;
		}

		/// <summary>
		/// ショップマスターを登録.
		/// </summary>
		public void SetShopMaster(ShopMasterVO value) {
			// Read only for the unlock gem price when the bonus is locked.
			m_shopMaster = value;
		}


		/// <summary>
		/// パラメータ設定.
		/// </summary>
		private void SetParam() {
			// Fills one row per category up to the number of m_paramParents and hides the rest;
			// for example, 3 rows and 2 categories hide row 2. A locked bonus returns before this,
			// leaving the rows as they were.
			if (m_upgrade == null) {
				return;
			}
			if (IsLockedBonus()) {
				return;
			}
			List<int> categories = m_upgrade.GetCategories();
			for (int i = 0; i < m_paramParents.Count; i++) {
				if (i >= categories.Count) {
					SetActive(GetListItem(m_paramParents, i), false);
					SetActive(GetListItem(m_descriptionParents, i), false);
					continue;
				}

				int category = categories[i];
				SetActive(GetListItem(m_descriptionParents, i), true);
				SetText(GetListItem(m_descriptionTexts, i), m_upgrade.GetCategoryDescription(category));

				SetActive(GetListItem(m_paramParents, i), true);
				SetPrefab(GetIconPrefabName(category), GetListItem(m_iconParents, i), false);
				UpgradeVO next = m_upgrade.GetNext();
				// At max level the single value goes in the center text and the current/next pair
				// is hidden; otherwise the center is cleared and current and next values are shown
				// side by side.
				if (next == null) {
					SetText(GetListItem(m_centerTexts, i), m_upgrade.GetParam(category));
					// テキストが必要ないものは親を非表示に
					SetActive(GetListItem(m_paramTextParents, i), false);
					continue;
				}

				SetText(GetListItem(m_centerTexts, i), string.Empty);
				SetActive(GetListItem(m_paramTextParents, i), true);

				SetText(GetListItem(m_currentParamTexts, i), m_upgrade.GetParam(category));
				SetText(GetListItem(m_nextParamTexts, i), next.GetParam(category));
			}
		}

		/// <summary>
		/// レベル用アイコンを設定.
		/// </summary>
		private void SetLevelIcon(List<GameObject> parents) {
			// Places one star per level in the first slots; for example, level 3 with 5 slots
			// fills slots 0 to 2, and the loop stops when the slots run out.
			for (int i = 0; i < m_upgrade.GetLevel(); i++) {
				if (i >= parents.Count) {
					return;
				}
				SetPrefab(GetLevelIconPrefabName(), parents[i], false);
			}
		}

		/// <summary>
		/// レベル用アイコン背景を設定.
		/// </summary>
		private void SetLevelIconBg(GameObject parent) {
			// The background prefab is chosen by upgrade type and max level, so the row of empty
			// stars follows the max level.
			SetPrefab(GetLevelIconBgPrefabName(), parent, false);
		}

		/// <summary>
		/// アイコンのプレハブ名を取得.
		/// </summary>
		private string GetIconPrefabName(int category) {
			if (m_upgrade == null) {
				return string.Empty;
			}
			return GetIconPrefabName(m_upgrade.GetUpgradeType(), category);
		}

		/// <summary>
		/// アイコンのプレハブ名を取得.
		/// </summary>
		private string GetIconPrefabName(int upgradeType, int category) {
			// A locked bonus replaces every category icon with the lock icon.
			if (IsLockedBonus()) {
				return "Prefab/Upgrade/Common/Icon_Lock";
			}

			return "Prefab/Upgrade/Common/Icon_" + Utils.ZeroPadding(upgradeType, 2)+ "_" + Utils.ZeroPadding(category, 2);
		}


		/// <summary>
		/// レベル用アイコンのプレハブ名を取得.
		/// </summary>
		private string GetLevelIconPrefabName() {
			if (m_upgrade == null) {
				return string.Empty;
			}
			
			int kindType = m_upgrade.GetUpgradeType();
			// Uses the upgrade's single GetCategory, so all stars on one panel share one style
			// whatever the per-row categories are.
			int categoryType = m_upgrade.GetCategory();
			return "Prefab/Upgrade/Common/Level_Icon_" + Utils.ZeroPadding(kindType, 2)+ "_"+ Utils.ZeroPadding(categoryType, 2);
		}

		/// <summary>
		/// 星背景アイコンのプレハブ名を取得.
		/// </summary>
		private string GetLevelIconBgPrefabName() {
			if (m_upgrade == null) {
				return string.Empty;
			}
			int kindType = m_upgrade.GetUpgradeType();
			return "Prefab/Upgrade/Common/Level_Icon_Bg_" + Utils.ZeroPadding(kindType, 2) + "_" + Utils.ZeroPadding(m_upgrade.GetMaxLevel(), 2);
		}


		/// <summary>
		/// 選択していないときの状態を設定.
		/// </summary>
		private void SetNormalParam() {
			if (m_upgrade == null) {
				return;
			}

			// The previous image is destroyed before a new one is placed, so repeated UpdatePanel
			// calls don't stack images.
			if (m_upgradeImage != null) {
				Destroy(m_upgradeImage);
				m_upgradeImage = null;
			}

			// During construction the normal view shows the next-level image, the one being built.
			if (m_upgrade.IsConstruction()) {
				m_upgradeImage = SetPrefab(GetNextImagePrefabName(), m_imagePositionNormal, false);
			} else {
				m_upgradeImage = SetPrefab(GetCurrentImagePrefabName(), m_imagePositionNormal, false);
			}
			
			SetText(m_nameTextNormal, Utils.GetLocalizationString(m_upgrade.GetName()));

			UpgradeVO next = m_upgrade.GetNext();

			SetCategoryIcons(m_iconParentsNormal);
			SetLevelIconBg(m_levelIconBgParentNormal);
			SetLevelIcon(m_levelIconParentsNormal);
			// Max level is checked before the locked bonus, so a maxed upgrade shows complete even
			// if its bonus is locked.
			if (next == null) {		//MAXだったら
				SetActive(m_lockParentNormal, false);
				SetActive(m_priceParentNormal, false);
				SetActive(m_completeParentNormal, true);

				SetText(m_priceCoinTextNormal, 0);
				SetText(m_priceGemTextNormal, 0);
				
			} else if (IsLockedBonus()) {
				SetActive(m_lockParentNormal, true);
				SetActive(m_priceParentNormal, false);
				SetActive(m_completeParentNormal, false);

			} else {
				SetActive(m_lockParentNormal, false);
				SetActive(m_priceParentNormal, true);
				SetActive(m_completeParentNormal, false);
				
				// Example: coin 500 and gem 10 use the combined display, coin 500 and gem 0 show
				// coin only, and coin 0 shows gem only, even when gem is also 0. During
				// construction the coin price is 0, so the instant-finish gem price appears.
				int coin = GetPriceCoin();
				int gem = GetPriceGem();

				// 値段表示の切り替え処理
				if (coin > 0 && gem > 0) {
					SetActive(m_pricesParentNormal, true);
					SetActive(m_priceCoinParentNormal, false);
					SetActive(m_priceGemParentNormal, false);

					SetText(m_pricesCoinTextNormal, coin);
					SetText(m_pricesGemTextNormal, gem);

				} else if (coin > 0) {
					SetActive(m_pricesParentNormal, false);
					SetActive(m_priceCoinParentNormal, true);
					SetActive(m_priceGemParentNormal, false);

					SetText(m_priceCoinTextNormal, coin);

				} else {
					SetActive(m_pricesParentNormal, false);
					SetActive(m_priceCoinParentNormal, false);
					SetActive(m_priceGemParentNormal, true);

					SetText(m_priceGemTextNormal, gem);
				}
			}
		}

		/// <summary>
		/// コイン込みの値段を取得.
		/// </summary>
		private int GetPriceCoin() {
			// Zero during construction, while locked or at max; otherwise the next level's coin
			// price.
			if (m_upgrade == null) {
				return 0;
			}
			if (m_upgrade.IsConstruction()) {
				return 0;
			}
			if (IsLockedBonus()) {
				return 0;
			}
			UpgradeVO next = m_upgrade.GetNext();
			if (next == null) {
				return 0;
			}
			return next.GetPriceCoin();
		}

		/// <summary>
		/// ジェム込みの値段を取得.
		/// </summary>
		private int GetPriceGem() {
			// Returns the force-unlock price for a locked bonus, the instant-finish gems during
			// construction, and otherwise the next level's gem price; the locked check comes
			// before the max check.
			if (m_upgrade == null) {
				return 0;
			}
			if (IsLockedBonus()) {
				return m_shopMaster.GetForceUnlockPrice();
			}
			UpgradeVO next = m_upgrade.GetNext();
			if (next == null) {
				return 0;
			}
			if (m_upgrade.IsConstruction()) {
				return next.GetNoTimeUpgradeGem();
			}
			return next.GetPriceGem();
		}

		/// <summary>
		/// カテゴリ別のアイコンを取得.
		/// </summary>
		private void SetCategoryIcon(GameObject parent) {
			// Wraps the one parent in a list, so only the first category's icon is placed.
			List<GameObject> parents = new List<GameObject>();
			parents.Add(parent);
			SetCategoryIcons(parents);
		}

		/// <summary>
		/// カテゴリ別のアイコンを取得.
		/// </summary>
		private void SetCategoryIcons(List<GameObject> parents) {
			if (m_upgrade == null) {
				return;
			}
			if (parents == null) {
				return;
			}
			// Pairs categories with parents by index and clears each parent first so rebuilds
			// don't accumulate icons; categories beyond the parent count are ignored.
			int i = 0;
			foreach (int category in m_upgrade.GetCategories()) {
				if (i >= parents.Count) {
					break;
				}
				GameObject parent = parents[i];
				UnityUtils.RemoveAllChildren(parent);
				SetPrefab(GetIconPrefabName(category), parents[i], false);
				i++;
			}
		}


		/// <summary>
		/// ピックアップ状態を設定.
		/// </summary>
		private void SetPickupParam() {
			if (m_upgrade == null) {
				return;
			}
			
			// The previous pickup images are destroyed; each state branch below places only the
			// images it needs.
			if (m_currentImage != null) {
				Destroy(m_currentImage);
			}
			if (m_nextImage != null) {
				Destroy(m_nextImage);
			}
			if (m_centerImage != null) {
				Destroy(m_centerImage);
			}

			SetText(m_nameText, Utils.GetLocalizationString(m_upgrade.GetName()));

			SetLevelIconBg(m_levelIconBgParent);
			SetLevelIcon(m_levelIconParents);

			// Runs before the state branches; the locked branch then overwrites row 0's
			// description.
			SetParam();

			if (IsLockedBonus()) {
				// A locked bonus shows the locked image beside the unlocked image and the unlock
				// gem price and bonus item count, which need m_shopMaster and m_shopProgress to be
				// set. The first category gets a lock icon, and row 0's description gets a fixed
				// localization key.
				SetActive(m_imagesParent, true);
				SetActive(m_centerImagesParent, false);
				m_currentImage = SetPrefab(GetCurrentImagePrefabName(), m_currentImagePosition, false);
				m_nextImage = SetPrefab(GetNextImagePrefabName(), m_nextImagePosition, false);
				
				SetText(m_unlockPriceGemText, m_shopMaster.GetForceUnlockPrice());
				SetText(m_bonusItemCountText, m_shopProgress.GetBonusItemNum());

				SetActive(m_priceParent, false);
				SetActive(m_expIconParent, false);
				SetActive(m_noTimeUpgradeParent, false);
				SetActive(m_completeParent, false);

				SetActive(m_unlockParamParent, true);
				SetCategoryIcon(m_lockIconParent);
				SetActive(m_lockParent, true);
				SetActive(GetListItem(m_descriptionParents, 0), true);
				SetText(GetListItem(m_descriptionTexts, 0), "COMMON_9_ANROKKU");
				return;
			}

			UpgradeVO next = m_upgrade.GetNext();
			if (next == null) {			// MAXレベルだったら
				// At max level one centered current image and the complete mark replace the price,
				// exp and lock elements.
				SetActive(m_imagesParent, false);
				SetActive(m_centerImagesParent, true);
				m_centerImage = SetPrefab(GetCurrentImagePrefabName(), m_centerImagePosition, false);

				SetActive(m_noTimeUpgradeParent, false);
				SetActive(m_completeParent, true);
				SetActive(m_priceParent, false);
				SetActive(m_expIconParent, false);
				SetActive(m_unlockParamParent, false);
				SetActive(m_lockParent, false);


			}else if (m_upgrade.IsConstruction()) {		// 工事中だったら
				// During construction the centered image is the level being built, and only the
				// instant-finish gem price is offered.
				SetActive(m_imagesParent, false);
				SetActive(m_centerImagesParent, true);
				m_centerImage = SetPrefab(GetNextImagePrefabName(), m_centerImagePosition, false);

				SetActive(m_noTimeUpgradeParent, true);
				SetActive(m_completeParent, false);
				SetActive(m_priceParent, false);
				SetActive(m_expIconParent, false);
				SetActive(m_lockParent, false);

				SetText(m_noTimeUpgradePriceGemText, next.GetNoTimeUpgradeGem());

			} else {									// アップグレードのコイン
				// In the normal purchasable state, current and next images appear side by side
				// with the price and exp gain.
				SetActive(m_imagesParent, true);
				SetActive(m_centerImagesParent, false);
				m_currentImage = SetPrefab(GetCurrentImagePrefabName(), m_currentImagePosition, false);
				m_nextImage = SetPrefab(GetNextImagePrefabName(), m_nextImagePosition, false);

				SetActive(m_noTimeUpgradeParent, false);
				SetActive(m_completeParent, false);
				SetActive(m_priceParent, true);
				SetActive(m_expIconParent, true);
				SetActive(m_unlockParamParent, false);
				SetActive(m_lockParent, false);

				// Unlike the normal view, this choice depends only on the gem price: gem above 0
				// always uses the combined display, so coin 0 with gem 5 shows a coin price of 0
				// beside 5 gems.
				int gem = next.GetPriceGem();
				// 値段表示の切り替え処理
				if (gem > 0) {
					SetActive(m_pricesParent, true);
					SetActive(m_priceCoinParent, false);

					SetText(m_pricesCoinText, next.GetPriceCoin());
					SetText(m_pricesGemText, next.GetPriceGem());

				} else {
					SetActive(m_pricesParent, false);
					SetActive(m_priceCoinParent, true);

					SetText(m_priceCoinText, next.GetPriceCoin());
				}

				// For example, an exp gain of 20 is shown as "+20".
				SetText(m_expText, "+" + next.GetUpgradeExp());
			}
        }

		/// <summary>
		/// 現在画像のプレハブ名を取得.
		/// </summary>
		private string GetCurrentImagePrefabName() {
			if (m_upgrade == null) {
				return string.Empty;
			}
			// The locked flag selects the locked variant of the current level's panel prefab.
			return m_upgrade.GetListPanelPrefabName(IsLockedBonus());
		}
		
		/// <summary>
		/// 次画像のプレハブ名を取得.
		/// </summary>
		private string GetNextImagePrefabName() {
			if (m_upgrade == null) {
				return string.Empty;
			}
			// For a locked bonus, the next image is the unlocked variant of the same level, not
			// the next level.
			if (IsLockedBonus()) {
				return m_upgrade.GetListPanelPrefabName(false);
			}
			return m_upgrade.GetNextListPanelPrefabName();
		}

		/// <summary>
		/// ロックされたボーナスかどうか.
		/// </summary>
		private bool IsLockedBonus() {
			// True only when an upgrade is set, it is a bonus, shop progress is registered and
			// progress reports bonuses locked; without progress the bonus counts as unlocked.
			if (m_upgrade == null) {
				return false;
			}
			if (!m_upgrade.IsBonus()) {
				return false;
			}
			if (m_shopProgress == null) {
				return false;
			}
			return m_shopProgress.IsLockedBonus();
		}

	}
}

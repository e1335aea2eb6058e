/*
 * Runs the ranking screen: a dropdown of total, event and shop rankings, category buttons, and
 * score, endless, self and top switches. The caller sets the user, ranking param, events, info and
 * shop progresses. It then calls Open to wire the buttons and create one RankingTypeButton per
 * RankingTypeComponent child. Each user choice only edits m_rankingParam and hands it to
 * m_onRanking. The screen is redrawn when the caller answers with SetRanking, which rebuilds the
 * dropdown, toggles buttons and icons, and fills the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Game.Common;
using Game.VO;
using Game.Model;
using System;
using System.Collections.Generic;
using LitJson;

namespace Game.View.RankingParts
{
	/// <summary>
	/// ランキング
	/// </summary>
	public class Ranking : BasePopup
	{
		/// <summary>
		/// One dropdown entry; isEvent tells whether code is an event code or a shop code.
		/// </summary>
		public struct DropdownParam
		{
			public int code;
			public bool isEvent;
			public string name;
		}

		/// <summary>
		/// Sent through Call when the Facebook login button is tapped; FINISHED_START_ANIMATION is
		/// sent once the open animation ends.
		/// </summary>
		public static readonly string LOGIN_HANDLE = "LOGIN_HANDLE";

		public static readonly string FINISHED_START_ANIMATION = "finished_animation";

		#region variables

		[SerializeField]
		Dropdown m_rankingDropdown = null;

		[SerializeField]
		LocalizeText m_titleText = null;

		[SerializeField]
		RankingList m_rankingList = null;

		[SerializeField]
		Button m_selfButton = null;

		[SerializeField]
		GameObject m_selfSelectIcon = null;
		
		[SerializeField]
		Button m_topButton = null;

		[SerializeField]
		GameObject m_topSelectIcon = null;
	
		[SerializeField]
		Button m_scoreButton = null;

		[SerializeField]
		GameObject m_scoreSelectIcon = null;
	
		[SerializeField]
		Button m_endlessButton = null;

		[SerializeField]
		GameObject m_endlessSelectIcon = null;
	
		[SerializeField]
		Button m_closeButton = null;
    
		[SerializeField]
		GameObject m_description = null; 

		[SerializeField]
		GameObject m_facebookLogin = null; 

		[SerializeField]
		Button m_facebookLoginButton = null;
	
    private List<RankingVO> m_ranking = null;

		/// <summary>
		/// Starts as an empty param and is edited in place by every switch handler; SetRankingParam
		/// keeps this same instance.
		/// </summary>
		RankingParamVO m_rankingParam = new RankingParamVO();
	
		private List<ShopProgressVO> m_shopProgresses = new List<ShopProgressVO>();
		
		List<RankingTypeButton> m_rankingTypeButtons = new List<RankingTypeButton>();
		
		/// <summary>
		/// Parallel to the dropdown options: option i is entry i here, which OnValueChangedRanking
		/// relies on.
		/// </summary>
		List<DropdownParam> m_dropdownParams = new List<DropdownParam>();

		bool m_isLinkedFacebook = false;

		Action<RankingParamVO> m_onRanking = null;

		UserVO m_user = null;

		RankingEventVO m_rankingEvent = null;
		RankingEventVO m_pastRankingEvent = null;

		RankingInfoVO m_rankingInfo = null;

		#endregion


		#region methods

		public static GameObject Build()
		{
			return BuildNonModal("Prefab/NewRanking/NewRanking");
		}
		
		protected override void OnSetListeners()
		{
			SetButtonListener(m_facebookLoginButton, OnLogin);
		}

		public void SetUser(UserVO value)
		{
			m_user = value;
		}

		/// <summary>
		/// Null is ignored. The else branch passes value to Update on the held instance instead of
		/// replacing it, so the object given to the type buttons in Open remains the one in use.
		/// </summary>
		public void SetRankingParam(RankingParamVO value)
		{
			if (value == null) {
				return;
			}
		
			if (m_rankingParam == null) {
				m_rankingParam =value.Clone();
			} else {
				m_rankingParam.Update(value);
			}
		}
		
		public RankingParamVO GetRankingParam()
		{
			return m_rankingParam;
		}

		public void SetRankingEvent(RankingEventVO value)
		{
			m_rankingEvent = value;
		}

		public void SetPastRankingEvent(RankingEventVO value)
		{
			m_pastRankingEvent = value;
		}

		public void SetRankingInfo(RankingInfoVO value)
		{
			m_rankingInfo = value; 
		}

		/// <summary>
		/// Sorts the caller's own list in place by required player level, ascending, so released
		/// shops appear in that order in the dropdown.
		/// </summary>
		public void SetShopProgresses(List<ShopProgressVO> values)
		{
			m_shopProgresses = values;
			if (m_shopProgresses == null) {
				return;
			}
			
			m_shopProgresses.Sort((ShopProgressVO a, ShopProgressVO b) => {
				return a.GetRequirePlayerLevel () - b.GetRequirePlayerLevel ();
			});
		}

		/// <summary>
		/// Buttons receive the user, param and info held at this moment, so the setters should run
		/// first. A later SetUser or SetRankingInfo does not reach buttons already made.
		/// </summary>
		public void Open()
		{
			SetButtonListener(m_selfButton, OnSelfRanking);
			SetButtonListener(m_topButton, OnTopRanking);
      SetButtonListener(m_scoreButton, OnScoreRanking);
			SetButtonListener(m_endlessButton, OnEndlessRanking);
			
      SetButtonListener(m_closeButton, OnClose);
			// 子供に持たせたRankingTypeComponentの数だけRankingTypeButtonを生成する。
			foreach(var component in MyMonoBehaviour.GetComponentsInChildren<RankingTypeComponent>(gameObject, false)) {
        GameObject prefab = SetPrefab("Prefab/NewRanking/RankingTypeButton", component.gameObject);
        RankingTypeButton button = prefab.GetComponent<RankingTypeButton>();
				button.SetRankingType(component.GetRankingType());
				button.SetRankingParam(m_rankingParam);
				button.SetUser(m_user);
				button.SetOnPushed(OnSwitchCategory);
				button.SetRankingInfo(m_rankingInfo);
				m_rankingTypeButtons.Add(button);
			}
		}
	
		public void SetIsLinkedFacebook(bool value)
		{
			m_isLinkedFacebook = value;
		}

		private void OnLogin()
		{
			SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
			Call(LOGIN_HANDLE);
		}

		/// <summary>
		/// UpdateUI runs before the new list is stored, and the list is only rebuilt when ranking
		/// is not null; a null leaves the previous rows as they were.
		/// </summary>
		public void SetRanking(List<RankingVO> ranking)
		{
			UpdateUI();
			m_ranking = ranking;
			UpdateRankingList();
		}
		
		public void SetOnRanking(Action<RankingParamVO> value)
		{
			m_onRanking = value;
		}
		
		/// <summary>
		/// Rebuilds the options from scratch in a fixed order: total, the running event, released
		/// non-collabo shops, then the finished event. Both events are left out in extra mode. For
		/// example, with a running event and released shops A and B, the list is total, event, A,
		/// B, so index 2 selects A.
		/// </summary>
		private void UpdateRankingDropdown()
		{
			if (m_rankingDropdown == null) {
				return;
			}
			
			m_rankingDropdown.ClearOptions();
			// Old listeners are removed first so repeated rebuilds do not stack handlers.
			m_rankingDropdown.onValueChanged.RemoveAllListeners();
			m_rankingDropdown.onValueChanged.AddListener(OnValueChangedRanking);

			m_dropdownParams.Clear();

			// 総合
			{
				var param = new DropdownParam();
				param.code = ShopMasterVO.TOTAL_SHOP_CODE;
				param.name = Core.Utils.GetLocalizationString(ShopMasterVO.TOTAL_SHOP_NAME);
				param.isEvent = false;
        m_dropdownParams.Add(param);
			}

			// イベント(開催中)
			if (!m_rankingParam.IsExtra() && m_rankingEvent != null)
      {
				var param = new DropdownParam();
				param.code = m_rankingEvent.GetCode();
				param.name = string.Format(Core.Utils.GetLocalizationString("EVENT_28_0RANKINGUIBENTO"), Core.Utils.GetLocalizationString(m_rankingEvent.GetShopName()));
				param.isEvent = true;
				m_dropdownParams.Add(param);
			}

			// 開放ずみ店舗
			if (m_shopProgresses != null) {
				foreach (var a in m_shopProgresses) {
					if (a == null) {
						continue;
					}

					// コラボ店舗は除外する。
					if (a.IsCollabo()) {
						continue;
					}

					if (!a.IsRelease()) {
						continue;
					}
				
					var param = new DropdownParam();
					param.code = a.GetShopCode();
					param.name = Core.Utils.GetLocalizationString(a.GetShopName());
					param.isEvent = false;
					m_dropdownParams.Add(param);
				}
			}
	
			// イベント(終了)
			if (!m_rankingParam.IsExtra() && m_pastRankingEvent != null)
			{
				var param = new DropdownParam();
				param.code = m_pastRankingEvent.GetCode();
				param.name = string.Format(Core.Utils.GetLocalizationString("EVENT_28_0RANKINGUIBENTO"), Core.Utils.GetLocalizationString(m_pastRankingEvent.GetShopName()));
				param.isEvent = true;
				m_dropdownParams.Add(param);
			}
	
			foreach (var param in m_dropdownParams) {
				var o = new Dropdown.OptionData(param.name);
				m_rankingDropdown.options.Add(o);
			}

			// ドロップダウンの表示を補正
			var index = m_dropdownParams.FindIndex((a)=> { return (a.isEvent == m_rankingParam.IsEvent() && a.code == m_rankingParam.GetCode()); });
			m_rankingDropdown.value = index;
			m_rankingDropdown.RefreshShownValue();
		}
		
		/// <summary>
		/// Gives every RankingDropdownItem below the dropdown, inactive ones included, the current
		/// entries and info; a null item stops the loop.
		/// </summary>
		public void OnStartDropdownItem()
		{
			var components = m_rankingDropdown.GetComponentsInChildren<RankingDropdownItem>(true);
			foreach (var source in components) {
				if (source == null) {
					DebugLog("source is null");
					return;
				}
			
				source.SetRankingDropdownParams(m_dropdownParams);
				source.SetRankingInfo(m_rankingInfo);
			}
		}
		
		private void OnValueChangedRanking(int value)
		{
			// Out-of-range indices, such as -1, are ignored.
			if (value < 0 || value >= m_dropdownParams.Count) {
				return;
			}
		
			DropdownParam param = m_dropdownParams [value];
			// The entry already shown asks for nothing new: UpdateRankingDropdown sets it again
			// after each result.
			if (param.code == m_rankingParam.GetCode() && param.isEvent == m_rankingParam.IsEvent()) {
				return;
			}
			
			// 店舗の場合は、codeに店舗コード
			m_rankingParam.SetCode(param.code);
			m_rankingParam.SetIsEvent(param.isEvent);
			OnSwitchRanking();
		}
	
		/// <summary>
		/// Does nothing until a ranking has arrived and a list view is set.
		/// </summary>
		private void UpdateRankingList()
		{
			if (m_ranking == null) {
				return;
			}

			if (m_rankingList == null) {
				return;
			}
			
			m_rankingList.SetRankingParam(m_rankingParam);
			m_rankingList.SetRanking(m_ranking.ToArray(), m_rankingParam.IsRanker());
			m_rankingList.Create();
		}
		
		public void OnClose()
		{
			PlaySe(SoundManager.Se.Cancel);
	
			StartCloseAnimation();
		}

		/// <summary>
		/// スコアランキング
		/// </summary>
		private void OnScoreRanking()
		{
			PlaySe(SoundManager.Se.Tap);

			// A refused button check drops the tap after its sound and leaves the param unchanged.
			if (!IsSafePerformButton()) {
				return;
			}

			m_rankingParam.SetShopLevelType(1);
			OnSwitchRanking();
		}
		
		/// <summary>
		/// エンドレスランキング
		/// </summary>
		private void OnEndlessRanking()
		{
			PlaySe(SoundManager.Se.Tap);

			if (!IsSafePerformButton()) {
				return;
			}

			m_rankingParam.SetShopLevelType(2);
			OnSwitchRanking();
		}

		private void OnSwitchCategory(RankingVO.CATEGORY category)
		{
			PlaySe(SoundManager.Se.Tap);

			if (!IsSafePerformButton()) {
				return;
			}

			m_rankingParam.SetRankingType((int)category);
			OnSwitchRanking();
		}
		
		/// <summary>
		/// Only hands the param to the caller; nothing here redraws or fetches data.
		/// </summary>
		private void OnSwitchRanking()
		{
			SafePerform(m_onRanking, m_rankingParam);
		}

		/// <summary>
		/// The description shows only for rankings that are neither event nor friend. The Facebook
		/// prompt shows only for friend rankings while not linked. Event rankings hide the score
		/// and endless buttons and icons. Otherwise the buttons show only when IsOpenExtra finds an
		/// open shop, and each icon follows the param.
		/// </summary>
		public void UpdateUI()
		{
			UpdateRankingDropdown();
	
			if (m_rankingTypeButtons != null) {
				foreach (var o in m_rankingTypeButtons) {
					o.UpdateUI();
				}
			}
			SetActive(m_selfSelectIcon, m_rankingParam.IsSelf());
			SetActive(m_topSelectIcon, m_rankingParam.IsRanker());
			
			SetActive(m_description, (!m_rankingParam.IsEvent() && !m_rankingParam.IsFriend()));
			SetActive(m_facebookLogin, (!m_isLinkedFacebook && m_rankingParam.IsFriend()));

			if (m_rankingParam.IsEvent()) {
				SetActive(m_scoreButton, false);
				SetActive(m_scoreSelectIcon, false);
				SetActive(m_endlessButton, false);
				SetActive(m_endlessSelectIcon, false);
			} else {
				SetActive(m_scoreButton, IsOpenExtra());
				SetActive(m_scoreSelectIcon, m_rankingParam.IsNormal());
				SetActive(m_endlessButton, IsOpenExtra());
				SetActive(m_endlessSelectIcon, m_rankingParam.IsExtra());
			}

		}
		
		/// <summary>
		/// False with no progress list; true when any progress reports IsOpenExtra.
		/// </summary>
		private bool IsOpenExtra()
		{
			if (m_shopProgresses == null) {
				return false;
			}

			return m_shopProgresses.Exists((a)=> a.IsOpenExtra());
		}

		/// <summary>
		/// The value is not used; this only re-sends the current param.
		/// </summary>
		public void OnSelectStage(int value)
		{
			OnSwitchRanking();
		}

		public void OnSelfRanking()
		{
			PlaySe(SoundManager.Se.Tap);

			if (!IsSafePerformButton()) {
				return;
			}

			m_rankingParam.SetTarget(2);
			OnSwitchRanking();
		}
		
		public void OnTopRanking()
		{
			PlaySe(SoundManager.Se.Tap);

			if (!IsSafePerformButton()) {
				return;
			}

			m_rankingParam.SetTarget(1);
			OnSwitchRanking();
		}

		protected override void FinishedOpenAnimation()
		{
			base.FinishedOpenAnimation();
			// Sent after the base handling, so listeners get it once the popup has finished
			// opening.
			Call(FINISHED_START_ANIMATION);
		}
		
		#endregion
	}
}

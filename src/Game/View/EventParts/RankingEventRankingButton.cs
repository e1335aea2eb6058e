/*
 * Menu button for one ranking category of a ranking event. SetUser and SetRankingEventVO must be
 * called before Open. Open either loads the category's profile icon or shows the disabled cover
 * when the ranking is secret. It then compares the current range with the one saved in GamePrefs
 * to flag a rank-up, and adds a rank-up hint when the own rank is near the range's upper edge.
 * Touches forward this button's category to the registered callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.VO;
using Game.Assets;
using Core;

namespace Game.View.EventParts
{
	/// <summary>
	/// ランキングイベント メニューボタン
	/// </summary>
	public class RankingEventRankingButton : Game.Common.MyMonoBehaviour
	{
		[SerializeField] private RankingVO.CATEGORY m_ownRankingType = RankingVO.CATEGORY.WORLD;
		[SerializeField] private Transform m_iconParent;
		[SerializeField] private Transform m_selectedEffectParent;
		[SerializeField] private Transform m_rankupEffectParent;
		[SerializeField] private Transform m_rankupInfomationParent;
		[SerializeField] private GameObject m_selectedEffect;
		[SerializeField] private GameObject m_disabled;

		public delegate void OnTouched(RankingVO.CATEGORY rankingType);
		private System.Action<RankingVO.CATEGORY> m_onTouched;
		private UserVO m_user;
		private RankingEventVO m_rankingEventVO;
		private GameObject m_rankingIcon;
		private bool m_isRangeUp;

		public void SetOnTouched(System.Action<RankingVO.CATEGORY> v){m_onTouched = v;}
		public void OnChangeRanking(){SafePerform<RankingVO.CATEGORY>(m_onTouched, m_ownRankingType);}
		public void SetUser ( UserVO user ) { m_user = user; }
		public void SetRankingEventVO(RankingEventVO v) { m_rankingEventVO = v; }
		public void SetRengeUp(bool v)
		{
			m_isRangeUp = v;
			SetActive(m_rankupEffectParent, m_isRangeUp);
		}
		public void Open()
		{
			// If either setter has not run, Open does nothing at all.
			if(m_user == null || m_rankingEventVO == null) return;
			if(!m_rankingEventVO.IsSecret(m_user, m_ownRankingType))
			{
				LoadRankingIcon();
				SetActive(m_disabled, false);
			}
			else
			{
				SetActive(m_disabled, true);
			}
			SaveRankupInfomation();
			ShowRankupAlert();
		}
		private void LoadRankingIcon()
		{
			Game.Assets.AssetBundlesStorehouse.AsyncLoad param = new Game.Assets.AssetBundlesStorehouse.AsyncLoad();
			param.callback = LoadedRankingIcon;
			param.assetBundleName = m_rankingEventVO.GetProfileIconAssetbundleName(m_user, m_ownRankingType);
			param.SetPrefabName = m_rankingEventVO.GetProfileIconName(m_user, m_ownRankingType);
			param.originalPosition = true;
			param.parent = m_iconParent;
			Game.Assets.AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param, false);
		}
		private void LoadedRankingIcon(Dictionary<string, GameObject> gameObjects)
		{
			string path = m_rankingEventVO.GetProfileIconName(m_user, m_ownRankingType);
			gameObjects.TryGetValue(path, out m_rankingIcon);
			SetLocalPosition(m_rankingIcon, Vector3.zero);
			float scale = 1.0f;
			// Country icons are scaled to 1.6; every other category stays at 1.0.
			if(m_ownRankingType == RankingVO.CATEGORY.COUNTRY) scale = 1.6f;
			SetLocalScale(m_rankingIcon, scale);
		}
		private void SaveRankupInfomation()
		{
			// A value of -1 means no range has been saved yet for this category and event, so the
			// first Open can only show the effect through the stored flag.
			int prePointLower = GamePrefs.GetInt(SavedPreRangeStr(), -1);
			RankingEventTypeRankingRangeVO rangeVO = GetOwnRange();
			if(rangeVO == null) return;
			int nowLower = rangeVO.GetLowerRank();
			bool isShowRankupInfomation = GamePrefs.GetBool(RankupInfomationStr(), false);
			// A lower bound below the saved one shows the effect; for example, saved 100 and now
			// 50. Once the flag is set, it keeps the effect on at later Opens until Selected
			// clears it.
			if ((prePointLower > nowLower && prePointLower != -1) || isShowRankupInfomation)
			{
				SetActive(m_rankupEffectParent, true);
				GamePrefs.SetBool(RankupInfomationStr(), true);
			}
			// The current lower bound is always saved, so the next Open compares against this one.
			GamePrefs.SetInt(SavedPreRangeStr(), nowLower);
		}
		private void ShowRankupAlert()
		{
			RankingEventTypeRankingVO typeRanking = GetTypeRanking();
			RankingEventTypeRankingRangeVO rangeVO = GetOwnRange();
			if (rangeVO == null || typeRanking == null) return;
			// The rate measures the own rank's position from the lower bound. For example, lower
			// 100, upper 50 and own rank 54 gives (54-100)/(50-100) = 0.92, which exceeds 0.9 and
			// adds the hint.
			float rangeWidth = rangeVO.GetUpperRank() - rangeVO.GetLowerRank();
			float nowValue = typeRanking.GetSelfRank() - rangeVO.GetLowerRank();
			float rate = nowValue / rangeWidth;
			if (rate > 0.9f)
			{
				SetPrefab("Prefab/RankingEvent/RankUpInfomation", m_rankupInfomationParent, false);
			}
		}
		private RankingEventTypeRankingVO GetTypeRanking()
		{
			return m_rankingEventVO.GetTypeRanking(m_ownRankingType);
		}
		private RankingEventTypeRankingRangeVO GetOwnRange()
		{
			RankingEventTypeRankingVO typleRanking = m_rankingEventVO.GetTypeRanking(m_ownRankingType);
			if(typleRanking == null) return null;
			return typleRanking.GetOwnRange();
		}
		/// <summary>
		/// The keys combine the category name with the event code, so each category of each event
		/// keeps its own saved range and flag.
		/// </summary>
		private string SavedPreRangeStr()
		{
			return m_ownRankingType.ToString() + m_rankingEventVO.GetCode() + ".preRange";
		}
		private string RankupInfomationStr()
		{
			return m_ownRankingType.ToString() + m_rankingEventVO.GetCode() + ".showInfomation";
		}
		private bool IsShowRankupInfomation()
		{
			return GamePrefs.GetBool(m_ownRankingType.ToString(), false);
		}
		public RankingVO.CATEGORY GetOwnRankingType() { return m_ownRankingType; }
		public void Unselected()
		{
			SetActive(m_selectedEffect, false);
		}
		public void Selected()
		{
			SetActive(m_selectedEffect, true);
			// Selecting the button clears the stored rank-up flag, so the effect is not forced on
			// at the next Open.
			GamePrefs.SetBool(RankupInfomationStr(), false);
		}
	}
}

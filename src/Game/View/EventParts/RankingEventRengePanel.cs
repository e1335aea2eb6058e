/*
 * Draws one rank range as a bar. UpdatePanel stores the range, writes its lower rank and lower
 * score, tints the panel with the range's color and loads the medal under m_medalParent.
 * SetOwnRanking, called after UpdatePanel, moves a given marker to the player's place along the
 * bar, spawns the medal effect and shifts the medal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.VO;
using Core;
using Game.Assets;
using Game.View.Common;

namespace Game.View.EventParts
{
	public class RankingEventRengePanel : Game.Common.MyMonoBehaviour
	{
		[SerializeField] private LocalizeTextAndImage m_rank;
		[SerializeField] private Text m_lowerPoint;
		[SerializeField] private Transform m_medalParent;
		[SerializeField] private Image m_panel;
		[SerializeField] private RectTransform m_ownPositionParent;
		[SerializeField] private GameObject m_medalActiveEffect;

		private RankingEventTypeRankingRangeVO m_rankingRageVO;
		private MedalMasterVO m_medalMaster;


		public void UpdatePanel(RankingEventTypeRankingRangeVO v)
		{
			m_rankingRageVO = v;
			// A null range leaves the previous texts, color and medal in place.
			if(m_rankingRageVO == null) return;
			m_medalMaster = m_rankingRageVO.GetMedalMaster();
			SetTexts();
			ChangeColor();
			SetImage();
		}
		public void SetTexts()
		{
			if(m_rank != null)
			{
				m_rank.SetText(m_rankingRageVO.GetLowerRank());
			}
			SetText(m_lowerPoint, m_rankingRageVO.GetLowerScore());
		}
		private void ChangeColor()
		{
			m_panel.color = m_rankingRageVO.GetColor();
		}
		private void SetImage()
		{
			LoadMedalIcon();
		}
		public void SetOwnRanking(GameObject go, int ownRank)
		{
			if(m_ownPositionParent == null || go == null) return;
			float panelWidth = GetPanelWidth();
			float rangeWidth = m_rankingRageVO.GetUpperRank() - m_rankingRageVO.GetLowerRank();
			// A single-rank range puts the marker at the parent's origin and skips the effect and
			// the medal move.
			if(m_rankingRageVO.GetUpperRank() == m_rankingRageVO.GetLowerRank())
			{
				go.transform.SetParent(m_ownPositionParent);
				go.transform.localPosition = Vector3.zero;
				return;
			}
			// The rate runs from -0.5 at the lower rank to 0.5 at the upper rank. For example,
			// lower 100, upper 51 and own 80 gives (80-100)/(51-100) - 0.5 ≈ -0.09, so on a
			// 400-wide panel the marker sits at x ≈ -37.
			float rate = (ownRank - m_rankingRageVO.GetLowerRank()) / rangeWidth - 0.5f;
			float moveWidth = panelWidth * rate;
			go.transform.SetParent(m_ownPositionParent);
			go.transform.localPosition = new Vector3(moveWidth, 0, 0);
			ActiveEffect();
			MoveMedalPosition(rate);
		}
		private float GetPanelWidth()
		{
			return m_ownPositionParent.sizeDelta.x;
		}
		private void ActiveEffect()
		{
			GameObject go = GameObject.Instantiate(m_medalActiveEffect);
			go.transform.SetParent(m_medalParent);
			go.transform.localPosition = Vector3.zero;
		}
		private void MoveMedalPosition(float rate)
		{
			Vector3 pos = m_medalParent.localPosition;
			// Below a rate of 0.25 the medal is fixed at x 170. Otherwise it goes to width*rate -
			// width/2, clamped to at least 0; for example, width 400 and rate 0.4 gives -40, which
			// becomes 0.
			if(rate < 0.25f)
			{
				pos.x = 170;
			}
			else
			{
				float half = GetPanelWidth();
				pos.x = half * rate - half * 0.5f;
				if(pos.x < 0) pos.x = 0;
			}
			m_medalParent.localPosition = pos;
		}
		private void LoadMedalIcon()
		{
			if(m_medalMaster == null) return;
			AssetBundlesStorehouse.AsyncLoad param = new AssetBundlesStorehouse.AsyncLoad();
			param.callback = LoadedMedalIcon;
			param.assetBundleName = m_medalMaster.GetAssetBundleName();
			param.SetPrefabName = m_medalMaster.GetPrefabPath();
			param.originalPosition = true;
			// Parent指定する方法が不明なので
			param.parent = m_medalParent;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param, false);
		}
		private void LoadedMedalIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject medal;
			string path = m_medalMaster.GetPrefabPath();
			gameObjects.TryGetValue(path, out medal);
			SetLocalPosition(medal, Vector3.zero);
		}
	}
}

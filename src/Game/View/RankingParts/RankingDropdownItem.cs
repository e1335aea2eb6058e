/*
 * Marks a ranking dropdown entry that the player ranks in, matching the entry to its DropdownParam
 * by label text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.VO;
using LitJson;
using Game.Scene;

namespace Game.View.RankingParts
{
	public class RankingDropdownItem : MyMonoBehaviour
	{
		[SerializeField]
		Text m_labelText = null;
	
		[SerializeField]
		GameObject m_rankInMark = null;
	
		[SerializeField]
		UnityEngine.Events.UnityEvent m_startCallback = null;
		
		RankingInfoVO m_rankingInfo = null;

		List<Ranking.DropdownParam> m_dropdownParams = null;
		
		/// <summary>
		/// The start callback runs first, so whatever it is wired to can supply the params and info
		/// checked below. A label that matches no param yields a default struct with code 0 and
		/// isEvent false. With duplicate names, the first match wins.
		/// </summary>
		void Start()
		{
			if (m_startCallback != null) {
				m_startCallback.Invoke();
			}
	
			if (m_labelText == null) {
				return;
			}
			
			if (m_dropdownParams == null) {
				return;
			}
			
			if (m_rankingInfo == null) {
				return;
			}
			
			var params_ = m_dropdownParams.Find((a)=> { return a.name == m_labelText.text;});
	
			SetActive(m_rankInMark, m_rankingInfo.IsRankIn(params_.code, params_.isEvent));
		}

		void Update()
		{
				
		}
		
		public void SetRankingDropdownParams(List<Ranking.DropdownParam> values)
		{
			m_dropdownParams = values;
		}
		
		public void SetRankingInfo(RankingInfoVO value)
		{
			m_rankingInfo = value;
		}
	}
}

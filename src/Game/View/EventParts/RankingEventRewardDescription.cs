/*
 * Holds the top, center and bottom description texts of a ranking event reward layout, each
 * written by its own setter and independent of the other two.
 */
using Core;
using Game;
using Game.Model;
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.EventParts
{
	/// <summary>
	/// 新ランキングイベント 企画配置 報酬
	/// </summary>
	public class RankingEventRewardDescription	: Game.Common.MyMonoBehaviour
	{
		[SerializeField] private Text m_descriptionTopText;
		[SerializeField] private Text m_descriptionCenterText;
		[SerializeField] private Text m_descriptionBottomText;

		public void SetDescriptionTop(string value)
		{
			SetText(m_descriptionTopText, value);
		}
		public void SetDescriptionCenter(string value)
		{
			SetText(m_descriptionCenterText, value);
		}
		public void SetDescriptionBottom(string value)
		{
			SetText(m_descriptionBottomText, value);
		}
	}
}

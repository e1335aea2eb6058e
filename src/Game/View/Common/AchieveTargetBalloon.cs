/*
 * Localized balloon that shows a reward target description taken from a shop level reward master,
 * and rebuilds that text whenever localization reloads.
 */
namespace Game.View.Common
{
	using Game.Common;
	using Game.Assets;


	using UnityEngine;

	using Core;

	public class AchieveTargetBalloon : LocalizeTargetObject
	{
		[SerializeField] private LocalizeText m_descriptionText;
		private ShopLevelRewardMasterVO m_shopLevelReward;
		private int m_stageLevel;
		private int m_shopCode;
		private string m_localizeKey = string.Empty;

		public void SetShopLevelRewardMaster(ShopLevelRewardMasterVO master)
		{
			m_shopLevelReward = master;
		}

		public override void ReloadText()
		{
			SetLocalizeText();
		}

		private void SetLocalizeText()
		{
			string description = Utils.GetLocalizationString(m_localizeKey);
			// The localized pattern's {0} receives the stage level copied by Init.
			description = string.Format(description, m_stageLevel);
			SetText(m_descriptionText, description);
		}

		public int GetStageLevel()
		{
			return m_stageLevel;
		}

		public int GetShopCode()
		{
			return m_shopCode;
		}

		/// <summary>
		/// Requires SetShopLevelRewardMaster first. It copies the shop code, level and description
		/// key, so later reloads no longer read the master.
		/// </summary>
		public void Init()
		{
			m_shopCode = m_shopLevelReward.GetShopCode();
			m_stageLevel = m_shopLevelReward.GetLevel();
			m_localizeKey = m_shopLevelReward.GetTargetDescription();
			SetLocalizeText();

		}
	}
}

/*
 * Announces a shop icon in a popup, with three variants: unlockable, level 1, or any other level.
 * SetCanUnlock must be called before SetShopIconMaster, because SetShopIconMaster fills the texts
 * at once and the title, description and condition all read m_canUnlock. The icon prefab loads
 * asynchronously from an asset bundle. When it arrives, LoadedIcon centers it and hands it to
 * UnityUtils with the Popup sorting layer and an order value of 210. The sound at the end of the
 * open animation follows the same three-way choice as the texts.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Assets;
using Game.VO;

namespace Game.View.HomeParts
{
	public class AddShopIconWindow : Game.Common.BasePopup
	{
		[SerializeField] private LocalizeText m_titleText;
		[SerializeField] private LocalizeText m_conditionText;

		[SerializeField] private LocalizeText m_nameText;

		[SerializeField] private LocalizeText m_descriptionText;

		[SerializeField] private GameObject m_imageParent;

		[SerializeField] private Button m_okButton;

		private ShopIconMasterVO m_shopIconMaster;

		/// <summary>
		/// Read by SetParams, GetTitleText, GetDescriptionText and FinishedOpenAnimation, so it
		/// must be set before the master.
		/// </summary>
		private bool m_canUnlock;

		public static readonly string OK_HANDLE = "OK_HANDLE";

		public static GameObject Build()
		{
			return Build("Prefab/SelectLevel/AddShopIconWindow",
				new Param(true, false, false));
		}

		protected override void OnSetListeners()
		{
			SetButtonListener(this.m_okButton, OnClose);
		}

		public void SetCanUnlock(bool value)
		{
			this.m_canUnlock = value;
		}

		public void SetShopIconMaster(ShopIconMasterVO value)
		{
			m_shopIconMaster = value;
			SetParams();
		}

		private void SetParams()
		{
			if (m_shopIconMaster == null) { return; }

			SetText(m_titleText,
				GetTitleText());

			SetText(m_nameText,
				m_shopIconMaster.GetName());

			// Unlockable icons hide the condition line; otherwise it shows the master's
			// achievement description.
			if (m_canUnlock)
			{
				SetActive(this.m_conditionText, false);
			}
			else
			{
				SetText(m_conditionText,
					m_shopIconMaster.GetAchievementDescription());
			}

			SetText(m_descriptionText,
				GetDescriptionText());


			LoadIcon();
		}
		/// <summary>
		/// Checks run in order: unlockable wins first, then level 1 gets one key and every other
		/// level gets another.
		/// </summary>
		private string GetTitleText()
		{
			if (this.m_canUnlock)
			{
				return "PLAYERLVUP_8_TEMPOANROKKU";
			}

			if (m_shopIconMaster == null) { return string.Empty; }

			return m_shopIconMaster.GetLevel() != 1
				? "STAGEICON_2_RINYUARUOPUN"
				: "COMMON_10_OPUN";
		}

		/// <summary>
		/// Uses the same three-way choice as GetTitleText, so the title and description always
		/// describe the same case.
		/// </summary>
		private string GetDescriptionText()
		{
			if (this.m_canUnlock)
			{
				return "PLAYERLVUP_9_OMEDETOGOZAIMASUKONOMISEOPUNSURUKOTOGADEKIRUYONINARIMASHITA";
			}

			if (m_shopIconMaster == null) { return string.Empty; }

			return m_shopIconMaster.GetLevel() != 1
				? "STAGEICON_2_OMISEGARINYUARUSHITETEIKISHUNYUGAAPPUSHIMASHITA"
				: "STAGEUNROCK_8_OMEDETOGOZAIMASUATARASHIIOMISEGAOPUNSHIMASHITA";
		}

		/// <summary>
		/// The same prefab path serves both as SetPrefabName here and as the dictionary key in
		/// LoadedIcon, so the two must stay equal for the lookup to find the icon.
		/// </summary>
		private void LoadIcon()
		{
			var load = new AssetBundlesStorehouse.AsyncLoad();

			load.callback = LoadedIcon;

			load.assetBundleName = m_shopIconMaster.GetListAssetBundleName();

			load.SetPrefabName = m_shopIconMaster.GetSelectLevelWindowPrefabPath();

			load.originalPosition = true;

			load.parent = m_imageParent.transform;

			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(load);
		}

		/// <summary>
		/// Resets the icon's local position to the parent's origin. It then passes the icon to
		/// UnityUtils with the Popup layer name and the value 210.
		/// </summary>
		private void LoadedIcon
		(
			System.Collections.Generic.Dictionary<string, GameObject> gameObjects
		)
		{
			GameObject icon;
			gameObjects.TryGetValue(m_shopIconMaster.GetSelectLevelWindowPrefabPath(),
			                        out icon);
			SetLocalPosition(icon, new Vector3(0f, 0f));

			const string sortingLayerName = "Popup";
			const int sortingOrder = 210;

			UnityUtils.ChangeSortingLayers(icon,
			                               sortingLayerName);

			UnityUtils.AddSortingOrders(icon,
			                            sortingOrder);
		}

		public void OnClose()
		{
			SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
			StartCloseAnimation();
		}

		protected override void FinishedCloseAnimation()
		{
			Close(OK_HANDLE);
		}

		/// <summary>
		/// The sound mirrors the text choice: unlockable, level 1 and other levels each play a
		/// different effect.
		/// </summary>
		protected override void FinishedOpenAnimation()
		{
			base.FinishedOpenAnimation();
			if (this.m_canUnlock)
			{
				PlaySe(SoundManager.Se.General_se_005);
			}
			else
			{
				if (m_shopIconMaster.GetLevel() == 1)
				{
					PlaySe(SoundManager.Se.General_se_019);
				}
				else
				{
					PlaySe(SoundManager.Se.Result_se_003);
				}
			}
		}
	}
}

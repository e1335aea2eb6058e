/*
 * Shows a modal popup for a food item won, choosing a title and condition from the item's required
 * clear level. It also places the item's image prefab, whose path is built from its type code. The
 * condition and description fill {0} placeholders in their current text.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Assets;
using Game.Common;
using Game.VO;

namespace Game.View.MdCollabo
{
	/// <summary>
	/// 食材獲得ウィンドウ.
	/// </summary>
	public class MdCollaboAddFoodWindow : BasePopup
	{
		// OKボタンのハンドル
		public static readonly string          OK_HANDLE = "OK_HANDLE";

		// 食材獲得ステージ名テキスト1
		[SerializeField] private Text          m_titileText1;
		// 食材獲得ステージ名テキスト2
		[SerializeField] private Text          m_titileText2;
		// ステージ名テキスト.
		[SerializeField] private Text          m_conditionText;
		// 説明テキスト.
		[SerializeField] private Text          m_descriptionText;
		// 食材.
		[SerializeField] private GameObject    m_imageParent;

		public static GameObject Build()
		{
			GameObject prefab = Build("Prefab/EvdeVia'sUI/AddFoodWindow", new BasePopup.Param(
				modal  : true,
				animation : false,
				header : false
			));

			return prefab;
		}
		/// <summary>
		/// ウィンドウを閉じる
		/// </summary>
		public void OnClose()
		{
			PlaySe(SoundManager.Se.Tap);
			Close(OK_HANDLE, true, true);
		}

		/// <summary>
		/// ウィンドウの表示完了時に呼ばれる
		/// </summary>
		protected override void FinishedOpenAnimation()
		{
			base.FinishedOpenAnimation();
			PlaySe(SoundManager.Se.General_se_019);
		}
		
		/// <summary>
		/// 食材をセットする.
		/// </summary>
		/// <param name="foodstuffMaster">食材の情報.</param>
		public void SetFoodstuffMaster(FoodstuffMasterVO foodstuffMaster)
		{
			if (foodstuffMaster == null) {
				return;
			}

			int requireClearLevel = foodstuffMaster.GetRequireClearLevel();
			// Exactly one title is shown: the first when the required level is 0, the second when
			// it is above 0. A negative level shows neither.
			SetActive(m_titileText1, requireClearLevel == 0);
			SetActive(m_titileText2, requireClearLevel  > 0);
			if (m_conditionText != null) {
				// A positive level is written into the condition template; otherwise the condition
				// is hidden.
				if (requireClearLevel > 0) {
					m_conditionText.text = string.Format(m_conditionText.text, requireClearLevel);
				} else {
					m_conditionText.gameObject.SetActive(false);
				}
			}
			if (m_descriptionText != null) {
				// The item name goes through localization before it fills the description
				// template.
				m_descriptionText.text = string.Format(m_descriptionText.text, Utils.GetLocalizationString(foodstuffMaster.GetName()));
			}

			this.SetPrefab(this.GetPrefabPath(foodstuffMaster), m_imageParent, false);
		}

		private string GetPrefabPath(FoodstuffMasterVO foodstuffMaster)
		{
			if (foodstuffMaster == null) {
				return string.Empty;
			}

			int foodstuffCode = foodstuffMaster.GetTypeCode();
			// For example, type code 3 gives "Prefab/EvdeVia'sUI/SelectLevel/EmergeFood_3_01".
			return "Prefab/EvdeVia'sUI/SelectLevel/EmergeFood_" + foodstuffCode + "_01";
		}
	}
}

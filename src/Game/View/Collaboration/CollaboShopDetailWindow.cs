/*
 * Popup that holds a foodstuff master and plays a sound effect once its open animation finishes.
 * Its OK button plays a tap sound and closes it straight away with OK_HANDLE, without a close
 * animation.
 */
namespace Game.View.Collaboration
{
	using Core;
	using Game.Assets;
	using Game.Common;
	using Game.VO;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class CollaboShopDetailWindow : BasePopup
	{
		public static readonly string OK_HANDLE = "OK_HANDLE";

		[SerializeField] private LocalizeText m_nameText;
		[SerializeField] private LocalizeText m_conditionText;
		[SerializeField] private LocalizeText m_descriptionText;
		[SerializeField] private GameObject m_imageParent;
		[SerializeField] private Button m_okButton;

		private FoodstuffMasterVO m_foodstuffMaster;

		public static new GameObject Build()
		{
			return BasePopup.Build("Prefab/Collaboration/CollaboShopDetailWindow", new BasePopup.Param(true,false,false));
		}

		protected override void OnSetListeners()
		{
			SetButtonListener(m_okButton, OnClose);
		}

		public void SetFoodstuffMaster(FoodstuffMasterVO value)
		{
			m_foodstuffMaster = value;
		}
		
		public void OnClose()
		{
			PlaySe(SoundManager.Se.Tap);
			Close(OK_HANDLE, true, true);
		}

		/// <summary>
		/// Joins the master's shop type and type code into a prefab path; e.g. shop "Chinese" and
		/// type 3 give "Prefab/SelectLevel/Chinese/EmergeFood_3_01". With no master, the result is
		/// an empty string.
		/// </summary>
		string GetPrefabPath()
		{
			if (m_foodstuffMaster == null)
			{
				return string.Empty;
			}
			int type = m_foodstuffMaster.GetTypeCode();
			string shop = m_foodstuffMaster.GetShopType();
			return "Prefab/SelectLevel/" + shop + "/EmergeFood_" + type + "_01";
		}

		protected override void FinishedOpenAnimation()
		{
			// Base handling runs first, then the sound plays.
			base.FinishedOpenAnimation();
			PlaySe(SoundManager.Se.General_se_019);
		}
	}
}

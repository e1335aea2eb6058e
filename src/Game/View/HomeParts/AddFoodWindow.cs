/*
 * Announces a foodstuff in a popup. SetFoodstuffMaster stores the master data and at once fills
 * the localized name, condition and description texts, then places an image prefab under
 * m_imageParent from a path built from the shop type and type code. Pressing OK plays a tap sound
 * and calls Close directly with OK_HANDLE, rather than going through StartCloseAnimation as the
 * sibling popups do. The open animation ends with an extra sound effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Assets;
using Game.VO;

namespace Game.View.HomeParts
{
    public class AddFoodWindow : Game.Common.BasePopup
    {
        [SerializeField] private LocalizeText m_nameText;

        [SerializeField] private LocalizeText m_conditionText;

        [SerializeField] private LocalizeText m_descriptionText;

        [SerializeField] private GameObject m_imageParent;

        [SerializeField] private Button m_okButton;

        private FoodstuffMasterVO m_foodstuffMaster;

        public static readonly string OK_HANDLE = "OK_HANDLE";

        public static GameObject Build()
        {
            return Build("Prefab/SelectLevel/AddFoodWindow",
                new Param(true, false, false));
        }

        protected override void OnSetListeners()
        {
            SetButtonListener(this.m_okButton, OnClose);
        }

        public void SetFoodstuffMaster(FoodstuffMasterVO value)
        {
            m_foodstuffMaster = value;
            SetParams();
        }

        private void SetParams()
        {
	        // With no master set, the texts and image are left as they are.
	        if (m_foodstuffMaster == null) { return; }

	        SetText(m_conditionText,
		        "EVENT_700_0NOSUTEJI1OKURIA",
		        Utils.GetLocalizationString(m_foodstuffMaster.GetShopName()),
		        m_foodstuffMaster.GetRequireClearLevel());

	        // The condition line shows only when the required clear level is above 0; a level of 0
	        // or less hides it.
	        SetActive(m_conditionText, m_foodstuffMaster.GetRequireClearLevel() > 0);

	        SetText(m_nameText, m_foodstuffMaster.GetName());

	        SetText(m_descriptionText,
		        "EVENT_699_OMEDETOGOZAIMASU0TEIKYODEKIRUYONINARIMASHITA",
		        Utils.GetLocalizationString(m_foodstuffMaster.GetName()));

	        SetPrefab(GetPrefabPath(),
		        m_imageParent,
		        false);
        }
        
        public void OnClose()
        {
	        PlaySe(SoundManager.Se.Tap);
	        Close(OK_HANDLE,true);
        }

        /// <summary>
        /// Interpolation calls ToString on both values, so a shop type of Cafe with type code 3
        /// gives "Prefab/SelectLevel/Cafe/EmergeFood_3_01". SetParams already guards against a null
        /// master, so the empty-string branch is not reached from there.
        /// </summary>
        private string GetPrefabPath()
        {
	        if (m_foodstuffMaster == null) { return string.Empty; }

	        var typeCode = m_foodstuffMaster.GetTypeCode();
	        var shopType = m_foodstuffMaster.GetShopType();

	        return $"Prefab/SelectLevel/{shopType}/EmergeFood_{typeCode}_01";
        }
        protected override void FinishedOpenAnimation()
        {
	        base.FinishedOpenAnimation();
	        PlaySe(SoundManager.Se.General_se_019);
        }
    }
}

/*
 * Shows the rank-up popup. SetUser fills the coin, gem and rank texts and the bonus panels from
 * the user's rank-up master data. Initialize loads a separate effect object and sets the back
 * button to skip the opening animation; once that animation ends, the back button is remapped to
 * OnOk. OnOk plays a tap sound, destroys the effect and starts the closing animation, and
 * FinishedCloseAnimation then closes the popup with the callback stored by SetOnOk.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.VO;
using Core;
using Game.Assets;


namespace Game.View.Common
{
    public class UserRankup : BasePopup
    {
        [SerializeField]
        private Text m_coinNum;

        [SerializeField]
        private Text m_gemNum;

        [SerializeField]
        private Text m_rankNum;

        [SerializeField]
        private GameObject m_bonusRankUpWindow;

        [SerializeField]
        private LocalizeText m_bonusRankUpDiscriptionText;

        [SerializeField]
        private Text m_bonusRankUpGemText;
	
        [SerializeField]
        private GameObject m_addBonusRankupGem;

        private MyMonoBehaviour.Callback m_onOk = null;
        private UserVO m_userVO;
		/// <summary>
		/// Effect object loaded in Initialize and kept here so OnOk can destroy it.
		/// </summary>
		private GameObject m_effect;

        private string m_bonusRankupDiscriptionLocalizeKey = "PLAYERLVUP_10_TSUGIHASHIEFURANKU0DEBONASUJIEMUPUREZENTO";
        public static GameObject Build()
        {
			return BuildNonModal("Prefab/Rankup/RankupWindow");
        }

        protected override void Initialize()
        {
			AddEffect();
            SetBackButton(SkipAnimation);
        }

		private void AddEffect() {
			m_effect = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Rankup/RankupEffect");
		}

        public void SetOnOk(MyMonoBehaviour.Callback callback)
        {
            m_onOk = callback;
        }
        public void SetUser(UserVO user)
        {
            // The previous user is cleared first, so a null argument leaves no user set and the
            // texts unchanged.
            m_userVO = null;
            if (user != null)
            {
                m_userVO = user;
                SetTexts();
            }
        }

        private void SkipAnimation()
        {
            // Jumps the window animation to 70% of its length instead of waiting for it to play
            // out.
            m_windowAnimation.ForceStateNormalizedTime(0.7f);
        }

        public void SetTexts()
        {
            RankupMasterVO vo = m_userVO.GetRankupMaster();

            // Without rank-up master data every text keeps its previous value.
            if (vo == null) {
                return;
            }
            SetText(m_coinNum, vo.GetBonusCoin());
            SetText(m_gemNum , vo.GetBonusGem());
            SetText(m_rankNum, vo.GetRank());

            m_bonusRankUpDiscriptionText.LocalizeKey = m_bonusRankupDiscriptionLocalizeKey;
            string bonusRankUpDiscription = Utils.GetLocalizationString(m_bonusRankupDiscriptionLocalizeKey);
            // The localized text is a format string whose {0} placeholder receives the next bonus
            // rank number.
            bonusRankUpDiscription = string.Format(bonusRankUpDiscription, vo.GetNextBonusRankupNumber());
            SetText(m_bonusRankUpDiscriptionText, bonusRankUpDiscription);
            // The bonus panel is hidden when the next bonus rank number is 0 and shown for any
            // other value.
            SetActive(m_bonusRankUpWindow, !(vo.GetNextBonusRankupNumber() == 0));

            SetActive(m_addBonusRankupGem, vo.ExistAddBonusGem());
            SetText(m_bonusRankUpGemText, vo.GetAddBonusGem());
        }

        public void OnOk()
        {
			PlaySe(SoundManager.Se.Tap);
			if (m_effect != null) {
				Destroy(m_effect);
			}

			StartCloseAnimation();
        }

		protected override void FinishedOpenAnimation(){
			base.FinishedOpenAnimation();
			// Until the open animation finishes, the back button only skips it; from here on it
			// confirms and closes the popup.
			SetBackButton(OnOk);
		}

		protected override void FinishedCloseAnimation() {
			Close(m_onOk, true, true);
		}

    }
}

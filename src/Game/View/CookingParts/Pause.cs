/*
 * Pause popup shown during cooking. Opening stops cooking time. The retry, home and option buttons
 * raise their handle strings. Closing, whether from back, retry or home, resumes cooking time,
 * unpauses all sound effects and closes with BACK_HANDLE.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Common;
using Game.Lib;
using Core;

namespace Game.View.CookingParts
{
	/// <summary>
	/// ポーズ
	/// </summary>
	public class Pause : BasePopup
	{
		[SerializeField]
		private Button m_backButton;
		[SerializeField]
		private Button m_retryButton;
		[SerializeField]
		private Button m_homeButton;
		[SerializeField]
		private Button m_optionButton;

		/// <summary>
		/// Handle strings raised to the caller for each button.
		/// </summary>
		public static readonly string BACK_HANDLE		= "back";
		public static readonly string RETRY_HANDLE	= "retry";
		public static readonly string HOME_HANDLE		= "home";
		public static readonly string OPTION_HANDLE	= "option";

		public Pause() { }

		public static GameObject Build()
		{  
            // Built non-modal, without open animation or header.
            return BasePopup.Build("Prefab/Common/Window/Pause",
                new Param(modal: false, animation: false, header: false));
		}

        protected override void OnSetListeners()
        {
            SetButtonListener(m_backButton, OnClose);
			SetButtonListener(m_retryButton, OnRetry);
			SetButtonListener(m_homeButton, OnHome);
			SetButtonListener(m_optionButton, OnOption);
        }

        protected override void Initialize()
        {
            // Cooking time is halted as soon as the popup is set up and resumed only in Close.
            GameUtils.StopCookingTime();
            SetBackButton( OnClose);
        }

		/// <summary>
		/// リトライとがめんへボタンのアクティブを無効にするかどうか
		/// </summary>
		public void EnabledHomeAndRetryButton(bool enabled)
		{
			// Only retry and home are toggled; back and option stay interactive.
			SetInteractable(m_retryButton, enabled);
			SetInteractable(m_homeButton, enabled);
		}

		private void OnRetry()
		{
			// The one-time handle guards against repeated taps. Close then also raises BACK_HANDLE
			// and resumes cooking time.
			CallOneTimeOnlyClickable(RETRY_HANDLE);
			Close();
			SoundManager.getInstance.PlaySe(SoundManager.Se.Tap, null, false);
		}

		private void OnOption()
		{
			// The option handle does not close the popup, so cooking time stays stopped while
			// options are open.
			Call(OPTION_HANDLE);
			SoundManager.getInstance.PlaySe(SoundManager.Se.Tap, null, false);
		}

		private void OnHome()
		{
			CallOneTimeOnlyClickable(HOME_HANDLE);
			Close();
			SoundManager.getInstance.PlaySe(SoundManager.Se.Tap, null, false);
		}

		public void OnClose()
		{
			SoundManager.getInstance.PlaySe(SoundManager.Se.Cancel, null, false);
			// Back goes through the close animation, and FinishedCloseAnimation then calls Close.
			StartCloseAnimation();
		}

		private void Close()
		{
			GameUtils.RunCookingTime();
			// The three-argument Close is a different overload from this one; BACK_HANDLE is sent
			// on every close path.
			Close(BACK_HANDLE,true,true);
            SoundManager.getInstance.UnPauseAllSe();
        }

		// ポップアップ表示
		protected override void FinishedOpenAnimation()
		{
			PauseOpenAnimation();
		}

        protected override void FinishedCloseAnimation()
        {
            Close();
        }
    }
}

/*
 * Pause popup for the upgrade screen with home, option and close buttons. Each button reports its
 * handle string through Call and plays a sound. Only the close button also closes the popup
 * itself, through the close animation and then FinishedCloseAnimation.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;

namespace Game.View.UpgradeParts
{
	/// <summary>
	/// アップグレードポーズ用ウィンドウクラス
	/// </summary>
	public class UpgradePause : BasePopup 
	{
		#region UpgradeOption member val

		[SerializeField]
		private Button m_homeButton;	///< タイトルへ戻る
		[SerializeField]
		private Button m_optionButton;	///< オプション
		[SerializeField]
		private Button m_closeButton;	///< 閉じる

		#endregion // UpgradeOption member val


		/// <summary>
		/// Handle strings passed to Call so the listener can tell which button was pressed.
		/// </summary>
		public static readonly string HOME_HANDLE = "home";
		public static readonly string OPTION_HANDLE = "option";
		public static readonly string CLOSE_HANDLE = "close";


		/// <summary>
		/// アップグレードポーズビルドメソッド
		/// </summary>
		public static GameObject Build()
		{
			BasePopup.Param param = new BasePopup.Param(true);
			GameObject model =  BasePopup.Build ("Prefab/Common/Window/UpgradePause", param);
			return model;
		}

		#region Order controll

		protected override void OnSetListeners()
		{
			SetButtonListener(m_homeButton, OnHome);
			SetButtonListener(m_optionButton, OnOption);
			SetButtonListener(m_closeButton, OnClose);
		}

		#endregion

		#region Listeners

		/// <summary>
		/// オプションボタン押下時処理
		/// </summary>
		public void OnOption()
		{
			Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);

			Call (OPTION_HANDLE);
		}

		/// <summary>
		/// ホームボタン押下時処理
		/// </summary>
		public void OnHome()
		{
			Call (HOME_HANDLE);
		
			Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);
		}

		/// <summary>
		/// 閉じるボタン押下時処理
		/// </summary>
		public void OnClose()
		{
			// The handle is reported before the close animation starts, so the listener learns of
			// the close without waiting for the animation to end.
			Call (CLOSE_HANDLE);

			// 閉じるアニメーション
			StartCloseAnimation ();

			Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Cancel);
		}

		#endregion // Order

		#region CallBack

		/// <summary>
		/// 閉じるアニメーション終了後処理
		/// </summary>
		protected override void FinishedCloseAnimation()
		{
			// This runs only after StartCloseAnimation from OnClose. The home and option buttons
			// leave the popup open.
			Close(true,true);
		}

		#endregion // CallBack
	}
}

/*
 * A generic alert popup with a message, a title and two close buttons. A static flag makes Build
 * return null while an alert is open; Open sets the flag and FinishedCloseAnimation clears it.
 * OnClose and Button2Callback each choose which callback Close will receive. They then close at
 * once when there is no window animation, or enable that animation otherwise.
 */
using UnityEngine;
using Game.Common;
using Core;

namespace Game.View.Common
{
	//よくあるメッセージを出す時に利用するウィンドウ
	public class CommonAlertWindow : BasePopup
	{

		#region Inspecotr
		[SerializeField]
		private LocalizeText m_text;
		[SerializeField]
		private LocalizeText m_title;
		#endregion
		#region Variable
		//ウィンドウが閉じた後に呼び出すメソット格納
		private Callback m_callback;
		//2つ目のボタンが閉じた後に呼ばれるメソット格納
		private Callback m_button2Callback;
		//アニメーションが終了したら呼ぶコールバック
		private Callback m_finishedAnimationCallback;
		#endregion
		//ウィンドウアセットの読み込み
		private static bool s_openedThisWindow = false;

		public static new GameObject Build (string prefabName = "")
		{
			// Returns null while another alert is open, so callers must handle a null result.
			if (s_openedThisWindow) {
				return null;
			}
			if (string.IsNullOrEmpty (prefabName)) {
				prefabName = "Prefab/Common/Window/CommonAlertWindow";
			}
			return BasePopup.Build (prefabName, new BasePopup.Param (true, false, false));
		}

		//メッセージ
		public void SetText (string str)
		{
			SetText (m_text, str);
		}

		//タイトル
		public void SetTitle (string str)
		{
			SetText (m_title, str);
		}

		//コールバックの設定
		public void SetCallback (Callback v)
		{
			m_callback = v;
		}

		//ボタン2用
		public void SetButton2Callback (Callback v)
		{
			m_button2Callback = v;
		}

		//ウィンドウが表示される時
		public void Open ()
		{
			// Set here rather than in Build, so a window that is built but never opened does not
			// block the next Build.
			s_openedThisWindow = true;
			//アニメーションを再生
			PlayOpenAnimation ();
		}

		protected override void FinishedOpenAnimation ()
		{
			if (m_windowAnimation == null) {
				return;
			}
			// Once opened, the animation is stopped and disabled; OnClose and Button2Callback
			// enable it again to run the close.
			m_windowAnimation.Stop ();
			m_windowAnimation.enabled = false;
		}

		//ウィンドウが閉じる時
		public void OnClose ()
		{
			//もしアニメーションが設定されて無かったそこで閉じる
			if (m_windowAnimation == null) {
				m_finishedAnimationCallback = m_callback;
				FinishedCloseAnimation ();
				return;
			}
			//閉じた時に呼ばれるメソット
			m_finishedAnimationCallback = m_callback;
			//アニメーションを再生
			m_windowAnimation.enabled = true;
		}

		//終了時に呼ばれる
		protected override void FinishedCloseAnimation ()
		{
			// Cleared before Close, so the callback handed to Close can already build a new alert.
			s_openedThisWindow = false;

			//アニメーションが終了したら閉じる
			Close (m_finishedAnimationCallback, true, true);
		}

		//ボタンが押された際に呼ばれる
		public void Button2Callback ()
		{
			//もしアニメーションが設定されて無かったそこで閉じる
			if (m_windowAnimation == null) {
				m_finishedAnimationCallback = m_button2Callback;
				FinishedCloseAnimation ();
				return;
			}
			//閉じた時に呼ばれるメソット
			m_finishedAnimationCallback = m_button2Callback;
			//アニメーションを再生
			m_windowAnimation.enabled = true;
		}

		//コールバックを呼ぶ
		public void OnCallback ()
		{
			SafePerform (m_callback);
		}
	}
}

/*
 * A guidelines popup closed by its back or agree button. Both go through OnClose, which either
 * closes directly or enables the window animation. When that animation ends, the window closes
 * with m_onClose.
 */
using UnityEngine;
using Core;
using Game.Common;

namespace Game.View.Common
{
	//ガイドラインを表示するクラス
	public class Guidelines : BasePopup
	{
		//閉じる時に呼ばれるコールバック
		private Callback m_onClose;

		//ウィンドウアセットの読み込み
		public static new GameObject Build ()
		{
			return BasePopup.Build ("Prefab/Common/Window/Guidelines", new BasePopup.Param (true, false, false));
		}

		//ウィンドウが表示される時
		public void Open ()
		{
			PlayOpenAnimation ();
		}

		public void SetOnCallback (Callback v)
		{
			m_onClose = v;
		}

		protected override void FinishedOpenAnimation ()
		{
			if (m_windowAnimation == null) {
				return;
			}
			m_windowAnimation.Stop ();
			m_windowAnimation.enabled = false;
		}

		//戻るボタンが押された時
		public void OnBackButton ()
		{
			// Back clears the callback, so only agreeing runs the callback set by SetOnCallback.
			m_onClose = null;
			OnClose ();
		}
		//同意ボタンが押された時
		public void OnAgreeButton ()
		{
			OnClose ();
		}

		//ウィンドウが閉じる時
		private void OnClose ()
		{
			//もしアニメーションが設定されて無かったそこで閉じる
			if (m_windowAnimation == null) {
				Close (true, true);
				return;
			}
			//アニメーションを再生
			m_windowAnimation.enabled = true;
		}

		//アニメーションが終了した後
		protected override void FinishedCloseAnimation ()
		{
			//アニメーションが終了したら閉じる
			Close (m_onClose, true, true);
		}
	}
}

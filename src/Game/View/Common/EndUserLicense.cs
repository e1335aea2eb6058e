/*
 * A terms-of-use popup. Its buttons forward ON_TERMS and ON_PRIVACY to Call, and Agree or Disagree
 * records the choice and closes the window. With a window animation, closing enables that
 * animation, and FinishedCloseAnimation then closes the window, calling ON_AGREE afterwards only
 * if the user agreed. Without an animation, OnClose calls Close directly.
 */
using UnityEngine;
using Core;
using Game.Lib;
using Game.Common;

namespace Game.View.Common
{
	public class EndUserLicense : BasePopup
	{
		public const string ON_TERMS = "onTerms";
		public const string ON_PRIVACY = "onPrivacy";
		public const string ON_AGREE = "onAgree";

		//利用規約に同意したならtrue
		private bool m_isAgree;

		//ウィンドウアセットの読み込み
		public static new GameObject Build ()
		{
			return BasePopup.Build ("Prefab/Common/Window/EndUserLicense", new BasePopup.Param (true, false, false));
		}

		//ウィンドウが表示される時
		public void Open ()
		{
			PlayOpenAnimation ();
		}

		protected override void FinishedOpenAnimation ()
		{
			if (m_windowAnimation == null) {
				return;
			}
			// Once opened, the animation is stopped and disabled; OnClose enables it again to run
			// the close.
			m_windowAnimation.Stop ();
			m_windowAnimation.enabled = false;
		}

		//利用規約の呼び出し
		public void OnTerms ()
		{
			Call (ON_TERMS);
		}

		//プライバシーポリシー呼び出し
		public void OnPrivacy ()
		{
			Call (ON_PRIVACY);
		}

		//同意する
		public void Agree ()
		{
			m_isAgree = true;
			OnClose ();
		}

		//同意しない
		public void Disagree ()
		{
			m_isAgree = false;
			OnClose ();
		}

		//ウィンドウが閉じる時
		private void OnClose ()
		{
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
			//同意したなら同意コールバックを返す
			if (m_isAgree) {
				// The agree handler runs as Close's callback, that is, after the window has
				// closed.
				Close (() => {
					Call (ON_AGREE);
				}, true, true);
				return;
			} 
			//アニメーションが終了したら閉じる
			Close (true, true);
		}
	}
}

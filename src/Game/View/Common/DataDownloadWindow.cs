/*
 * A yes/no popup asking whether to download data. Each button plays its sound, runs the handler
 * registered under YES_HANDLE or NO_HANDLE, and starts the close animation when SafePerformButton
 * returns true.
 */
using Game.Common;
using UnityEngine;
using Core;

namespace Game.View.Common
{
	//データダウンロードするかどうか
	public class DataDownloadWindow : BasePopup
	{
		//Button
		public static readonly string YES_HANDLE = "YES_HANDLE";
		public static readonly string NO_HANDLE = "NO_HANDLE";

		//ウィンドウアセットの読み込み
		public static new GameObject Build ()
		{
			return BasePopup.Build ("Prefab/Common/Window/DataDownloadWindow", new BasePopup.Param (true, false, false));
		}


		//yes
		public void OnYes ()
		{
			// Taps are ignored while IsOpenedWindow returns false.
			if (!IsOpenedWindow ()) {
				return;
			}

			//効果音
			PlaySe (SoundManager.Se.Tap);

			//設定されてるメソット呼び出し
			if (SafePerformButton (YES_HANDLE)) {
				//ウィンドウを閉じて項目に戻る
				StartCloseAnimation ();
			}
		}

		//no
		public void OnNo ()
		{
			if (!IsOpenedWindow ()) {
				return;
			}

			//効果音
			PlaySe (SoundManager.Se.Cancel);

			//設定されてるメソット呼び出し
			if (SafePerformButton (NO_HANDLE)) {
				//ウィンドウを閉じて項目に戻る
				StartCloseAnimation ();
			}
		}
	}
}

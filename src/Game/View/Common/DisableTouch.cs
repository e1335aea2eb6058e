/*
 * Shows a touch-blocking prefab that survives scene loads. It is kept in one static field, so
 * repeated Open calls create it only once and Close destroys it.
 */
using Game.Assets;
using Game.Common;
using UnityEngine;

namespace Game.View.Common
{
	//タッチをできなくするClass
	public class DisableTouch : BaseView
	{
		#region Variable
		//出したウィンドウ
		private static GameObject s_window = null;
		#endregion

		//Open
		public static void Open ()
		{
			//もしウィンドウを出していなかったら
			if (s_window == null) {
				s_window = AssetBundlesStorehouse.GetInstance.GetGameObject ("Prefab/Common/Loading/DisableTouch", null, false);
				Object.DontDestroyOnLoad (s_window);
			}
		}

		//Close
		public static void Close ()
		{
			if (s_window != null) {
				Destroy (s_window);
				s_window = null;
			}
		}
	}
}

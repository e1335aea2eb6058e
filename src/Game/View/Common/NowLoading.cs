/*
 * Manages at most one persistent loading overlay through a static field. Open instantiates the
 * prefab only when none exists and keeps it across scene loads, Close destroys it and clears the
 * field, and IsOpen reports whether one exists.
 */
using Game.Assets;
using Game.VO;
using UnityEngine;

using Game.Common;

namespace Game.View.Common
{
	public class NowLoading : BaseView
	{
		private static GameObject s_window = null;
		void Awake()
		{
			Camera camera = Camera.main;
			if (camera != null) {
				Vector3 position = camera.transform.position;
				// Shifts each direct child up by the main camera's y, so the overlay follows the
				// camera height; with no main camera the positions stay as authored.
				foreach (Transform item in base.transform) {
					Vector3 localPosition = item.localPosition;
					localPosition.y += position.y;
					item.localPosition = localPosition;
				}
			}
		}
		public static void Open()
		{
			if (s_window == null)
			{
				s_window = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Loading/NowLoading_02", null, false);
				DontDestroyOnLoad(s_window);
			}
		}
		private void Update()
		{
		}
		public static void Close()
		{
            if (s_window != null)
            {
                Destroy(s_window);
                s_window = null;
            }
		}
		public static bool IsOpen()
		{
			return s_window != null;
		}
	}
}

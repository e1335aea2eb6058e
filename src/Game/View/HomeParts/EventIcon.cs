/*
 * Shows the event shop icon on the home screen. The icon prefab has two variants, chosen by the
 * hotel-cat flag. When a collaboration code is set, a collaboration signboard is also placed.
 * ChangeImage loads the icon from the event asset bundle, and once it arrives LoadedPrefab
 * attaches the tap callback to the first Button inside it.
 */
using Core;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class EventIcon : MyMonoBehaviour
	{
	#region Properties

		[SerializeField]
		private Transform m_iconParent;
		[SerializeField]
		private Transform m_bordParent;

		private bool m_haveHotelCat;
		
		private Callback m_onCollaboIconTached;
		private int m_collaboCode;

		private const string ICON_ASSETBUNDLE_NAME = "shop_icon/event";

	#endregion	// Propereties

	#region Methods
		
		/// <summary>
		/// マイホテルを持っているかどうか.
		/// </summary>
		public void SetHaveHotelCat( bool v )
		{
			m_haveHotelCat = v;
		}

		/// <summary>
		/// タップ時のコールバックをセット
		/// </summary>
		public void SetOnCollaboIconTached(Callback v)
		{
			m_onCollaboIconTached = v;
		}

		/// <summary>
		/// コラボ番号を設定
		/// </summary>
		public void SetCollaboCode(int v)
		{
			m_collaboCode = v;
		}

		/// <summary>
		/// 画像切替.
		/// </summary>
		public void ChangeImage()
		{
			string prefabName = "Prefab/Home/ShopIcon/Shop_event_00";
			if ( m_haveHotelCat )
			{
				prefabName = "Prefab/Home/ShopIcon/Shop_event_01";
			}
			// The button is wired in LoadedPrefab using the callback stored at that moment, so
			// SetOnCollaboIconTached should be called before the load completes.
			LoadPrefab( LoadedPrefab, prefabName, ICON_ASSETBUNDLE_NAME, m_iconParent, true, false );

			//コラボ内容であればイベントアイコンの吹き出し表示はコラボのものを表示
			if (m_collaboCode > 0)
			{
				// Only codes above zero load a signboard; the code is zero-padded to four digits
				// in the prefab path.
				prefabName = "Prefab/Collaboration/CollaboSignboard_" + Core.Utils.ZeroPadding( m_collaboCode, 4 );
				
				SetPrefab(prefabName, m_bordParent, false);
			}
		}

		/// <summary>
		/// プレハブが読み込まれた.
		/// </summary>
		private void LoadedPrefab( GameObject prefab )
		{
			// A failed load leaves the icon without a tap listener.
			if ( prefab == null )
			{
				return;
			}

			Button button = MyMonoBehaviour.GetComponentInChildren<Button>( prefab );
			SetButtonListener( button, m_onCollaboIconTached );
		}

	#endregion	// Methods
	}
}

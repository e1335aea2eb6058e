/*
 * Popup frame for the fortune screens: built from its prefab, it takes child screens into its
 * window and closes itself on request.
 */
using Core;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class FortuneBase : BasePopup 
	{
	#region Properties

		private static readonly string PREFAB_NAME = "Prefab/Fortune/FortuneBase";

		[SerializeField]
		private Transform m_window;

	#endregion	// Properties

	#region Methods

		/// <summary>
		/// モジュール化.
		/// </summary>
		public static GameObject Build() { return BasePopup.Build( FortuneBase.PREFAB_NAME, new Param( false, true ) ); }

		/// <summary>
		/// 子要素の追加.
		/// </summary>
		public void AddChild( GameObject child )
		{
			// Passing false keeps the child's local layout relative to the window. The sorting
			// layer is then changed so the child draws on the Popup layer.
			child.transform.SetParent( m_window, false );
			UnityUtils.ChangeSortingLayers( child, "Popup" );
		}

		/// <summary>
		/// 閉じる.
		/// </summary>
		public void OnClose()
		{
			Close( true, true );
		}

	#endregion	// Methods
	}
}

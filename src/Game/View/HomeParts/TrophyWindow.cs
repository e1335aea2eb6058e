/*
 * Shows a popup for one trophy, filling a title, name and description and placing the trophy's
 * image prefab inside it. The caller passes the trophy to SetTrophy, which fills every view in one
 * pass. The title depends on what kind of trophy it is. Both buttons close the window through the
 * listener registered under CLOSE_HANDLE.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Assets;
using Game.Common;
using Game.VO;

namespace Game.View.HomeParts
{
	/// <summary>
	/// トロフィー獲得時のウィンドウ
	/// </summary>
	public class TrophyWindow : BasePopup
	{
		//------------------------------------------------------------
		// 定数
		//------------------------------------------------------------

		/// <summary>
		/// 閉じるボタンのハンドル名.
		/// </summary>
		public static readonly string CLOSE_HANDLE = "close";

		//------------------------------------------------------------
		// インスペクター
		//------------------------------------------------------------

		// タイトルテキスト
		[SerializeField] private Text m_titleText = null;
		// トロフィー名テキスト
		[SerializeField] private Text m_nameText = null;
		// トロフィー説明テキスト
		[SerializeField] private Text m_descriptionText = null;
		// トロフィー画像配置場所
		[SerializeField] private GameObject m_imageParent = null;
		// ボタン
		[SerializeField] private Button m_button = null;
		// 外側閉じるボタン
		[SerializeField] private Button m_closeButton = null;

		//------------------------------------------------------------
		// メンバ変数
		//------------------------------------------------------------

		// トロフィー
		private TrophyVO m_trophy = null;
		
		//------------------------------------------------------------
		// メソッド
		//------------------------------------------------------------

		/// <summary>
		/// ボタンのリスナーを登録.
		/// </summary>
		protected override void OnSetListeners()
		{
			// The inner button and the outer close button do the same thing, so tapping either one
			// ends in OnClose.
			this.SetButtonListener(m_button,      this.OnClose);
			this.SetButtonListener(m_closeButton, this.OnClose);
		}

		/// <summary>
		/// トロフィーの情報をセットする.
		/// </summary>
		/// <param name="value">トロフィー.</param>
		public void SetTrophy(TrophyVO value)
		{
			// The trophy is stored before SetParams runs, because SetParams and GetTitleText read
			// it from the field and not from a parameter.
			m_trophy = value;
			this.SetParams();
		}

		/// <summary>
		/// トロフィー情報をセットする.
		/// </summary>
		private void SetParams()
		{
			// With a null trophy nothing is written, so the views keep whatever the prefab or an
			// earlier call left in them.
			if (m_trophy == null) {
				return;
			}

			this.SetText(m_titleText,       this.GetTitleText());
			this.SetText(m_nameText,        m_trophy.GetName());
			this.SetText(m_descriptionText, m_trophy.GetAchievementDescription());

			// The image prefab is moved onto the "Popup" sorting layer and its sorting orders are
			// raised by 200, so it renders with the popup and not on its original layer.
			GameObject prefab = this.SetPrefab(m_trophy.GetPrefabPath(), m_imageParent, false);
			UnityUtils.ChangeSortingLayers(prefab, "Popup", false);
			UnityUtils.AddSortingOrders(prefab, 200, false);
		}

		/// <summary>
		/// トロフィーの種類によってタイトルを変化させる.
		/// </summary>
		/// <returns> タイトル.</returns>
		private string GetTitleText()
		{
			if (m_trophy == null) {
				return string.Empty;
			}

			// The checks run in order (cat, then shop icon, then medal), so a trophy that matches
			// more than one kind gets the first matching title; a trophy matching none gets an
			// empty title.
			if (m_trophy.IsCat()) {
				return "猫さんが来ました！";
			} else if (m_trophy.IsShopIcon()) {
				return "リニューアルオープン";
			} else if (m_trophy.IsMedal()) {
				return "メダル入手!";
			} else {
				return string.Empty;
			}
		}

		//------------------------------------------------------------
		// リスナー
		//------------------------------------------------------------

		/// <summary>
		/// ウィンドウを閉じる
		/// </summary>
		private void OnClose()
		{
			// Close receives whatever listener was registered under CLOSE_HANDLE, so the caller
			// learns the window has closed.
			Close(GetListener(TrophyWindow.CLOSE_HANDLE));
		}

		//------------------------------------------------------------
		// ビルド
		//------------------------------------------------------------

		public static GameObject Build()
		{
			return null;
		}
	}
}

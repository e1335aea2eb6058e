/*
 * Shows a modal popup announcing coins won, filling a count, a condition and a description. The
 * condition and description use the Text components' existing contents as format templates.
 * Closing plays a tap sound and closes with OK_HANDLE.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Assets;
using Game.Common;

namespace Game.View.MdCollabo
{
	/// <summary>
	/// コイン獲得ウィンドウ.
	/// </summary>
	public class MdCollaboAddCoinWindow : BasePopup
	{
		// OKボタンのハンドル
		public static readonly string          OK_HANDLE = "OK_HANDLE";

		// 獲得したコインテキスト.
		[SerializeField] private Text          m_numText;
		// ステージ名テキスト.
		[SerializeField] private Text          m_conditionText;
		// 説明テキスト.
		[SerializeField] private Text          m_descriptionText;

		/// <summary>
		/// Builds the popup as modal, with no open animation and no header.
		/// </summary>
		public static GameObject Build()
		{
			GameObject prefab = Build("Prefab/EvdeVia'sUI/AddCoinWindow", new BasePopup.Param(
				modal  : true,
				animation : false,
				header : false
			));

			return prefab;
		}

		/// <summary>
		/// ウィンドウを閉じる
		/// </summary>
		public void OnClose()
		{
			PlaySe(SoundManager.Se.Tap);
			Close(OK_HANDLE, true, true);
		}

		/// <summary>
		/// ウィンドウの表示完了時に呼ばれる
		/// </summary>
		protected override void FinishedOpenAnimation()
		{
			base.FinishedOpenAnimation();
			// The reward sound plays after the base open handling finishes.
			PlaySe(SoundManager.Se.General_se_019);
		}
		
		/// <summary>
		/// コインをセットする.
		/// </summary>
		/// <param name="coin">コイン.</param>
		public void SetCoin(int coin)
		{
			// The description's current text is the format template. For example, "Got {0} coins"
			// with 50 becomes "Got 50 coins". A second call would format the already-filled text,
			// so each window should be set once.
			this.SetText(m_numText, coin);
			if (m_descriptionText != null) {
				m_descriptionText.text = string.Format(m_descriptionText.text, coin);
			}
		}

		/// <summary>
		/// 獲得条件をセットする.
		/// </summary>
		/// <param name="level">獲得ステージレベル.</param>
		public void SetCondition(int level)
		{
			if (m_conditionText != null) {
				// Fills {0} in the condition text with the stage level, using the same one-shot
				// template rule as SetCoin.
				m_conditionText.text = string.Format(m_conditionText.text, level);
			}
		}
	}
}

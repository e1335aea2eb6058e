/*
 * Shows a modal popup announcing free stones won, filling a count, a condition and a description.
 * The condition and description use the Text components' existing contents as format templates.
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
	/// フリーストーン獲得ウィンドウ.
	/// </summary>
	public class MdCollaboAddGemWindow : BasePopup
	{
		// OKボタンのハンドル
		public static readonly string          OK_HANDLE = "OK_HANDLE";

		// 獲得したフリーストーンテキスト.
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
			GameObject prefab = Build("Prefab/EvdeVia'sUI/AddGemWindow", new BasePopup.Param(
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
			PlaySe(SoundManager.Se.General_se_019);
		}
		
		/// <summary>
		/// フリーストーンをセットする.
		/// </summary>
		/// <param name="freeGem">フリーストーン.</param>
		public void SetGem(int freeGem)
		{
			// Writes the count and fills {0} in the description template. For example, 10 turns
			// "{0} stones" into "10 stones".
			this.SetText(m_numText, freeGem);
			if (m_descriptionText != null) {
				m_descriptionText.text = string.Format(m_descriptionText.text, freeGem);
			}
		}

		/// <summary>
		/// 獲得条件をセットする.
		/// </summary>
		/// <param name="level">獲得ステージレベル.</param>
		public void SetCondition(int level)
		{
			// Fills {0} in the condition text with the level; a second call has no placeholder
			// left to fill.
			if (m_conditionText != null) {
				m_conditionText.text = string.Format(m_conditionText.text, level);
			}
		}
	}
}

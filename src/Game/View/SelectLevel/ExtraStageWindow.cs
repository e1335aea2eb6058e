/*
 * Popup that shows the unlock condition for the extra stage, built from the shop's localized name.
 * Its OK button runs the close animation, and FinishedCloseAnimation closes the popup with
 * OK_HANDLE.
 */
using Core;
using Game.Common;
using Game.VO;
using UnityEngine;

namespace Game.View.SelectLevel
{
/// <summary>
/// エクストラステージの開放条件を表示するウインドウ
/// </summary>
public class ExtraStageWindow : BasePopup
{
	public static readonly string OK_HANDLE = "OK_HANDLE";

	// 開放条件
	[SerializeField] private LocalizeText m_conditionText = null;
	// OKボタン
	[SerializeField] private UnityEngine.UI.Button m_okButton = null;

	public static GameObject Build()
	{
		return BasePopup.Build("Prefab/SelectLevel/ExtraWindow", new Param(true, false, false));
	}

	public void SetShopMaster(ShopMasterVO value)
	{
		// A null shop leaves the condition text unchanged.
		if (value == null)
			return;
		SetText(m_conditionText, "EVENT_700_0NOSUTEJI1OKURIA", new object[] { Core.Utils.GetLocalizationString(value.GetShopName()), 40 });
	}

	protected override void OnSetListeners()
	{
		SetButtonListener(m_okButton, OnClose);
	}

	/// <summary>
	/// ウインドウを閉じる
	/// </summary>
	private void OnClose()
	{
		StartCloseAnimation();
	}

	protected override void FinishedCloseAnimation()
	{
		Close(OK_HANDLE, true, true);
	}
}
}

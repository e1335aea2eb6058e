/*
 * Popup that shows a gem amount and a localized description filled with a stage number. Its OK
 * button plays a tap sound and starts the close animation, and the window reports OK_HANDLE only
 * once that animation has finished.
 */
using Game.Assets;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;
using Core;

public class AchieveTargetWindow : BasePopup
{
	private const string PREFAB_NAME = "Prefab/Common/Window/AchieveTarget";
	public static readonly string OK_HANDLE = "OK_HANDLE";

	public void SetGemText(int gem)
	{
		SetText(m_gemText, gem);
	}

	[SerializeField] private Text m_gemText;
	[SerializeField] private LocalizeText m_descriptionText;
	[SerializeField] private Button m_okButton;

	public static new GameObject Build()
	{
		return BasePopup.Build(PREFAB_NAME, new BasePopup.Param(true, false, false));
	}

	protected override void OnSetListeners()
	{
		SetButtonListener(m_okButton, OnClose);
	}
	
	public void SetDescriptionText(string textKey, int stage)
	{
		string description = Utils.GetLocalizationString(textKey);
		// The localized string is used as a format pattern whose {0} receives the stage; e.g. a
		// pattern "Reach stage {0}" with stage 5 gives "Reach stage 5".
		description = string.Format(description, stage);
		SetText(m_descriptionText, description);
	}

	public void OnClose()
	{
		PlaySe(SoundManager.Se.Tap);
		StartCloseAnimation();
	}

	protected override void FinishedCloseAnimation()
	{
		// Runs after the animation started in OnClose ends, so Close is called with OK_HANDLE only
		// once the window has animated out.
		Close(OK_HANDLE, true, true);
	}
}

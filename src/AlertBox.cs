/*
 * Shows a shared alert popup. Each Create overload loads the alert prefab, picks the visible
 * button group from the type, fills in the title and message, and binds every button to OnYes or
 * OnNo. Those play a sound, pass true or false to one stored Action<bool> and close the popup.
 * Overloads that take separate yes and no callbacks wrap them into that single Action<bool>.
 * SetAlertBoxType must run before SetCallback, because the binding of the lone OK button reads the
 * stored type. The loader taking a message and callback registers the popup with
 * SetLoadingPopupRunningScene; the other two loaders use SetPopupRunningScene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using Game;
using Game.Common;
using Game.Assets;
using Game.Lib;
using Core;

public class AlertBox : SingletonPopup 
{
	/// <summary>
	/// Selects the visible buttons. RETRY_NO, YES_NO and OFFLINE each have their own group, while
	/// OK and NO share the single OK button and differ only in the value it reports.
	/// </summary>
	public enum ALERTBOX_TYPE {
		OK = 0,
		NO,
		RETRY_NO,
		YES_NO,
		OFFLINE
	}

	private static readonly string PREFAB_NAME = "Prefab/Common/UI_common/Alertbox";

	[SerializeField] private LocalizeText			m_titleText;
	[SerializeField] private LocalizeText			m_messageText;

	[SerializeField] private GameObject				m_retryNoButtons;
	[SerializeField] private Button					m_retryButton;
	[SerializeField] private Button					m_noRetryButton;

	[SerializeField] private GameObject				m_yesNoButtons;
	[SerializeField] private Button					m_yesButton;
	[SerializeField] private Button					m_noButton;

	[SerializeField] private Button					m_okButton;

	[SerializeField] private GameObject				m_offlineButtons;
	[SerializeField] private Button					m_offlineYesButton;
	[SerializeField] private Button					m_offlineNoButton;


	/// <summary>
	/// Read by SetCallback to decide whether the OK button reports true or false.
	/// </summary>
	private ALERTBOX_TYPE							m_alertboxType;
	/// <summary>
	/// May be null, since it is only invoked through SafePerform.
	/// </summary>
	private Action<bool>							m_callback;

	/// <summary>
	/// Default message for each type, used by Create(type) when no message is given.
	/// </summary>
	private static readonly Dictionary<ALERTBOX_TYPE, string>		DEFAULT_MESSAGES = new Dictionary<ALERTBOX_TYPE, string>()
	{
		{ ALERTBOX_TYPE.OK, 		GameUtils.GetCommonErrorMessage() },
		{ ALERTBOX_TYPE.RETRY_NO, 	GameUtils.GetRetryErrorMessage() },
		{ ALERTBOX_TYPE.NO,			string.Empty },
		{ ALERTBOX_TYPE.YES_NO,		string.Empty },
		{ ALERTBOX_TYPE.OFFLINE,	GameUtils.GetOfflineModeErrorMessage() }
	};

	
	/// <summary>
	/// Uses the type's entry in DEFAULT_MESSAGES as the message and leaves the title untouched. If
	/// the prefab or its AlertBox component is not found, no popup appears and the callback never
	/// runs.
	/// </summary>
	public static void Create(ALERTBOX_TYPE	type,
								Action<bool> callback = null)
	{
		var go = AssetBundlesStorehouse.GetInstance.GetGameObject (AlertBox.PREFAB_NAME);

		if (go == null) {
			return;
		}

		var alertBox = go.GetComponent<AlertBox>(false);

		if (alertBox == null) {
			return;
		}

		alertBox.SetAlertBoxType(type);
		alertBox.SetMessage(DEFAULT_MESSAGES[type]);
		alertBox.SetCallback(callback);

		Game.Scene.BaseScene.SetPopupRunningScene(go);
	}

	/// <summary>
	/// A positive button calls onYes and any other button calls onNo; either may be null.
	/// </summary>
	public static void Create(ALERTBOX_TYPE		type,
							  MyMonoBehaviour.Callback	onYes,
							  MyMonoBehaviour.Callback	onNo)
	{
		Create(type, (value) => {
			if (value) {
				onYes.SafePerform();
			}
			else {
				onNo.SafePerform();
			}
		});
	}

	/// <summary>
	/// The title defaults to null and is set after the message.
	/// </summary>
	public static void Create(ALERTBOX_TYPE		type,
							  string			message,
							  Action<bool>		callback,
							  string 			title = null)
	{	
		var go = AssetBundlesStorehouse.GetInstance.GetGameObject (AlertBox.PREFAB_NAME);
		
		if (go == null) {
			return;
		}
		
		var alertBox = go.GetComponent<AlertBox>(false);
		
		if (alertBox == null) {
			return;
		}
		
		alertBox.SetAlertBoxType(type);
		alertBox.SetMessage(message);
		alertBox.SetCallback(callback);
		alertBox.SetTitle(title);

		Game.Scene.BaseScene.SetLoadingPopupRunningScene(go);
	}

	public static void Create(ALERTBOX_TYPE 		type,
							  string				title,
							  string 				message,
							  MyMonoBehaviour.Callback	onYes,
							  MyMonoBehaviour.Callback	onNo)
	{
		Create(type, title, message, (value) => {
			if (value) {
				onYes.SafePerform();
			}
			else {
				onNo.SafePerform();
			}
		});
	}

	/// <summary>
	/// Passes the same callback as both the yes and the no handler, so it runs whichever button is
	/// pressed.
	/// </summary>
	public static void Create(ALERTBOX_TYPE 		type,
	                          string				title,
	                          string 				message,
	                          MyMonoBehaviour.Callback	callback)
	{
		Create(type, title, message, callback, callback);
	}

	public static void Create(ALERTBOX_TYPE 		type,
	                          string				title,
	                          string 				message,
	                          Action<bool> 			callback)
	{
		var go = AssetBundlesStorehouse.GetInstance.GetGameObject (AlertBox.PREFAB_NAME);
		
		if (go == null) {
			return;
		}
		
		var alertBox = go.GetComponent<AlertBox>(false);
		
		if (alertBox == null) {
			return;
		}
		
		alertBox.SetAlertBoxType(type);
		alertBox.SetTitle(title);
		alertBox.SetMessage(message);
		alertBox.SetCallback(callback);

		Game.Scene.BaseScene.SetPopupRunningScene(go);
	}

	public static void Create(ALERTBOX_TYPE 		type, 
							  string				message,
							  MyMonoBehaviour.Callback callback = null)
	{
		// The button result is ignored, so callback runs on any button; the explicit null title
		// selects the message-first loader.
		Create(type, message, (value) => {
			callback.SafePerform();
		}, null);
	}

	public static void Create(ALERTBOX_TYPE 		type, 
							  string				title,
							  string				message) 
	{
		// The cast picks the single-callback overload, which chains through the yes/no overload to
		// the title-and-message loader with no action on either button.
		Create(type, title, message, (MyMonoBehaviour.Callback)null);
	}

		public static void Create(ALERTBOX_TYPE 		type, 
								  string				message,
	                            MyMonoBehaviour.Callback  onYes,
	                            MyMonoBehaviour.Callback  onNo)
	{
		Create(type, message, (value) => {
			if (value) {
				onYes.SafePerform();
			}
			else {
				onNo.SafePerform();
			}
		}, null);
	}

		public void SetTitle(string value) 
	{
		SetText(m_titleText, value);
	}

	public void SetMessage(string value)
	{
		SetText(m_messageText, value);
	}

	public void SetAlertBoxType(ALERTBOX_TYPE type)
	{
		m_alertboxType = type;

		SetActive(m_retryNoButtons, type == ALERTBOX_TYPE.RETRY_NO);
		SetActive(m_yesNoButtons, type == ALERTBOX_TYPE.YES_NO);
		SetActive(m_offlineButtons, type == ALERTBOX_TYPE.OFFLINE);
		// The OK button is shown for both OK and NO; SetCallback gives it a different result for
		// each.
		SetActive(m_okButton, type == ALERTBOX_TYPE.OK || type == ALERTBOX_TYPE.NO);
	}

	public void SetCallback(Action<bool> value) 
	{
		m_callback = value;

		SetButtonListener(m_yesButton, OnYes);
		SetButtonListener(m_noButton, OnNo);
		SetButtonListener(m_retryButton, OnYes);
		SetButtonListener(m_noRetryButton, OnNo);

		SetButtonListener(m_offlineYesButton, OnYes);
		SetButtonListener(m_offlineNoButton, OnNo);

		// Example: with type OK the single button reports true; with type NO the same button
		// reports false.
		if (m_alertboxType == ALERTBOX_TYPE.OK) {
			SetButtonListener(m_okButton, OnYes);
		}
		else {
			SetButtonListener(m_okButton, OnNo);
		}
	}

	/// <summary>
	/// The callback runs before Close is called, so it sees the popup still in place.
	/// </summary>
	private void OnYes()
	{
		SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
		m_callback.SafePerform(true);
		base.Close();
	}

	/// <summary>
	/// Works like OnYes but plays the cancel sound and reports false.
	/// </summary>
	public void OnNo()
	{
		SoundManager.getInstance.PlaySe(SoundManager.Se.Cancel);
		m_callback.SafePerform(false);
		base.Close();
	}
}

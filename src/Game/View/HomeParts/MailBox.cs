/*
 * Shows the player's mail in a popup that lists items through a MailItemController. A filter
 * chooses which mails are listed. SetMails stores the list and shows filter 1, the presents tab.
 * Filter buttons tell the owner the filter changed and refilter the stored list on the spot. Open
 * plays the animation and wires each item's receive, URL and copy actions back through this class
 * to the callbacks the owner set. Close uses the same flow as other popups: play the window
 * animation if present, then close with the owner's onClose callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.VO;
using System.Collections.Generic;
using Game.Common;
using Game.Lib;
using Core;

namespace Game.View.HomeParts
{
		public class MailBox : BasePopup
		{
				[SerializeField]
				private MailItemController
						m_mailItemController;

				[SerializeField]
				private Button
						m_ReceiveAllButtton;

				[SerializeField]
				private GameObject
						m_selectPresentIcon;

				[SerializeField]
				private GameObject
						m_selectNoticeIcon;

				/// <summary>
				/// Localization key for the alert shown when Receive All finds no receivable mail.
				/// </summary>
				private string m_receivedFailedText = "MAIL_9_UKETORUKOTOGADEKIMASENDESHITA";

				private Action<MailVO> m_onClickReceiveButton;

				private Callback m_onClickReceiveAllButton;

				private List<MailVO> m_mails;

				private Action<int> m_onClickFilterButton;

				private Action<MailVO> m_onClickUrlButton;

				private Action<MailVO> m_onCopy;

				private Callback m_onClose;

				public static GameObject Build()
				{
						return BasePopup.Build ("Prefab/MailBox/NewMailbox", new BasePopup.Param (true, false, false));
				}

				/// <summary>
				/// The old items are cleared before the new ones are added, so calling this again
				/// replaces the list instead of adding to it.
				/// </summary>
				public void SetMails(List<MailVO> values)
				{
						this.m_mails = values;
						this.m_mailItemController.CleanItem ();
						this.m_mailItemController.SetItems (this.m_mailItemController.FilterItems (this.m_mails, 1));
						this.SwitchingSelectIcon (1);
				}

				public void SetOnClickReceiveButton(Action<MailVO> value)
				{
						this.m_onClickReceiveButton = value;
				}

				public void SetOnClickReceiveAllButton(Callback value)
				{
						this.m_onClickReceiveAllButton = value;
				}

				public void SetOnClickFilterButton(Action<int> callback)
				{
						this.m_onClickFilterButton = callback;
				}

				public void SetOnClickUrlButton(Action<MailVO> value)
				{
						this.m_onClickUrlButton = value;
				}

				public void SetOnCopy(Action<MailVO> value)
				{
						this.m_onCopy = value;
				}

				public void SetOnClose(Callback onClose)
				{
						this.m_onClose = onClose;
				}

				/// <summary>
				/// Item callbacks are wired here, not in SetMails, so item buttons reach the
				/// owner's callbacks only after Open.
				/// </summary>
				public void Open()
				{
						this.PlayOpenAnimation ();
						this.SetCallbackOfItem ();
				}

				/// <summary>
				/// Receive All only calls the owner if at least one stored mail is of type
				/// ItemReceive. Otherwise it shows an OK alert with the common error title and
				/// returns.
				/// </summary>
				public void OnClickReceiveAllButton()
				{
						this.PlaySe (SoundManager.Se.Tap);
						if (!this.IsMailExist (MailVO.MailType.ItemReceive)) {
								AlertBox.Create (AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetCommonErrorTitle (), Utils.GetLocalizationString (this.m_receivedFailedText));
								return;
						}
						MyMonoBehaviour.SafePerform (this.m_onClickReceiveAllButton);
				}

				private void SetCallbackOfItem()
				{
						this.m_mailItemController.SetOnClickReceiveButton (new Action<MailVO>(this.OnClickReceiveButton));
						this.m_mailItemController.SetOnClickUrlButton (new Action<MailVO>(this.OnClickUrlButton));
						this.m_mailItemController.SetOnCopy (new Action<MailVO>(this.OnCopy));

				}

				private void OnClickReceiveButton(MailVO mail)
				{
						MyMonoBehaviour.SafePerform<MailVO> (this.m_onClickReceiveButton, mail);
				}

				private void OnReceivedAll(MailReceivedVO mailReceived)
				{
						this.m_mailItemController.CleanItem ();
				}

				private void OnClickUrlButton(MailVO mail)
				{
						MyMonoBehaviour.SafePerform<MailVO> (this.m_onClickUrlButton, mail);
				}

				private void OnCopy(MailVO mail)
				{
						MyMonoBehaviour.SafePerform<MailVO>(this.m_onCopy, mail);
				}

				/// <summary>
				/// The owner is notified before the list is rebuilt. The local refilter and icon
				/// switch happen only once SetMails has given a list.
				/// </summary>
				public void OnClickFilterButton(int filter)
				{
						PlaySe(SoundManager.Se.Tap);
						MyMonoBehaviour.SafePerform<int> (this.m_onClickFilterButton, filter);
						if (this.m_mails != null) {
								List<MailVO> item = this.m_mailItemController.FilterItems (this.m_mails, filter);
								this.m_mailItemController.CleanItem ();
								this.m_mailItemController.SetItems (item);
								this.SwitchingSelectIcon (filter);
						}
				}

				private void SwitchingSelectIcon(int filter)
				{
						this.SetActive (this.m_selectNoticeIcon, this.IsPressedNoticeButton (filter));
						this.SetActive (this.m_selectPresentIcon, !this.IsPressedNoticeButton (filter));
				}

				/// <summary>
				/// Only filter 2 selects the notice tab icon. Every other value, including 1 from
				/// SetMails, selects the present icon.
				/// </summary>
				private bool IsPressedNoticeButton(int filter)
				{
						return filter == 2;
				}

				/// <summary>
				/// With no window animation the popup closes at once. Otherwise enabling the
				/// animation plays the close, and FinishedCloseAnimation then closes it.
				/// </summary>
				public void OnClickCloseButton()
				{
						PlaySe(SoundManager.Se.Cancel);
						if (m_windowAnimation == null) {
								this.OnClose ();
						} else {
								this.m_windowAnimation.enabled = true;
						}
				}

				protected override void FinishedOpenAnimation()
				{
						if (this.m_windowAnimation == null) {
								return;
						}
						this.m_windowAnimation.Stop ();
						this.m_windowAnimation.enabled = false;
				}

				protected override void FinishedCloseAnimation()
				{
						this.OnClose ();
				}

				private void OnClose()
				{
						this.Close (this.m_onClose, true, true);
				}

				/// <summary>
				/// GetMailType returns an int, so the enum is cast before comparing. This counts
				/// all stored mails of one type.
				/// </summary>
				private int GetMailTypeCount(MailVO.MailType mailType)
				{
						int num = 0;
						foreach (var current in this.m_mails) {
								if (current.GetMailType () == (int)mailType) {
										num++;
								}
						}
						return num;
				}

				private bool IsMailExist(MailVO.MailType mailType)
				{
						return this.GetMailTypeCount (mailType) != 0;
				}
		}
}

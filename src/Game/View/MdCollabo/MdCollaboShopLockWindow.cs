/*
 * Drives the lock screen for a collaboration shop, showing whether it can be unlocked or played
 * from the device's location and Bluetooth state and two flags the caller sets. The caller
 * registers its callbacks, calls Participate or Unlock, then SetParams to redraw; Initialize fills
 * the embedded shop icon from the current shop progress. OnUnlock sends the player to the OS
 * settings or to MdCollaboSettingAlertWindow while location or Bluetooth is off, and otherwise
 * calls back to play or unlock. Closing runs m_onClose, either from the close button or after a
 * hamburger icon tap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Model;
using Game.Scene;
using Game.View.HomeParts;
using Game.VO;
namespace Game.View.MdCollabo
{
	public class MdCollaboShopLockWindow : BasePopup
	{
		[SerializeField]
		Button		m_unlockButton;
		[SerializeField]
		Text		m_unlockButtonText1;
		[SerializeField]
		Text		m_unlockButtonText2;
		[SerializeField]
		Text		m_unlockButtonText3;
		[SerializeField]
		Text		m_unlockButtonText4;
		[SerializeField]
		Text		m_unlockButtonText5;
		[SerializeField]
		Text		m_downloadText1;
		[SerializeField]
		Text		m_downloadText2;
		[SerializeField]
		Text		m_descriptionText1;
		[SerializeField]
		Text		m_descriptionText2;
		[SerializeField]
		Text		m_descriptionText3;
		[SerializeField]
		Text		m_descriptionText4;
		[SerializeField]
		Text		m_descriptionText5;
		[SerializeField]
		Text		m_descriptionText6;
		[SerializeField]
		Text		m_descriptionText7;
		[SerializeField]
		Text		m_descriptionText8;
		[SerializeField]
		GameObject	m_unlockIcon;
		[SerializeField]
		GameObject	m_shopIconFlare;
		[SerializeField]
		List<GameObject>	m_annotationImages;
		
		[SerializeField]
		LocalizeText m_eventSpawnValue;
		
		/// <summary>
		/// Both flags only change what SetParams shows and what OnUnlock does; setting them redraws
		/// nothing by itself.
		/// </summary>
		bool	m_participatingIn	= false;
		bool	m_unlocked			= false;

		Callback					m_onOpen			= null;
		Callback					m_onClose			= null;
		Callback					m_onUnlock			= null;
		Callback					m_onPlay			= null;
		/// <summary>
		/// Run just before OnUnlock opens the OS settings screen.
		/// </summary>
		Callback					m_openNowLoading	= null;
		// -zk_017-ハンバーガーアイコンのボタンがタッチされた時。
		ShopIcon.OnTouched m_onHamburgerStage;

		public static GameObject Build()
		{
			return Build("Prefab/EvdeVia'sUI/Evdevia'sShopLock");
		}

		protected override void Initialize()
		{
			CreateShopIcon();
		}

		public void SetOnOpen(Callback onOpen)
		{
			m_onOpen = onOpen;
		}

		public void SetOnClose(Callback onClose)
		{
			m_onClose = onClose;
		}

		public void SetOnUnlock(Callback onUnlock)
		{
			m_onUnlock = onUnlock;
		}

		public void SetOnPlay(Callback onPlay)
		{
			m_onPlay = onPlay;
		}

		// -zk_017-ハンバーガーアイコンのボタンがタッチされた時。
		public void SetOnHamburgerStage(ShopIcon.OnTouched onHamburgerStage)
		{
			m_onHamburgerStage = onHamburgerStage;
		}

		public void SetOpenNowLoading(Callback callback)
		{
			m_openNowLoading = callback;
		}
		
		// -zk_001-イベントの終了日をセットする。
		public void SetFinishDate(string date) {
			if(m_eventSpawnValue != null) {
				m_eventSpawnValue.text = date;
			}
		}
		
		public void Participate()
		{
			m_participatingIn = true;
		}

		public void Unlock()
		{
			m_unlocked = true;
		}

		/// <summary>
		/// Reads the device state on each call, so the screen reflects it only as of the last call.
		/// Exactly one unlock-button text shows: location off gives text4, location on with
		/// Bluetooth off gives text5, and with both on it is text3 when unlocked, text2 when
		/// participating, else text1. The description texts likewise show one at a time; for
		/// example, not unlocked, not participating, both settings on and IsEnabledDevice false
		/// selects text8.
		/// </summary>
		public void SetParams()
		{
			// This value only decides between descriptions 8 and 1.
			bool bleEnabled         = BeaconManager.IsEnabledDevice();
      bool isEnabledLocation	= !Location.IsStatusOff();			
			bool isEnabledBluetooth	= (Bluetooth.GetState() == Bluetooth.State.On);
			// True only when both settings are on and the shop is neither unlocked nor
			// participated in.
			bool isAvailable		= (isEnabledLocation && isEnabledBluetooth && !m_unlocked && !m_participatingIn);
			m_unlockButton.interactable = !isAvailable;
			
			// 位置情報とBluetoothがONになっている。
			SetActive(m_unlockButtonText1, isAvailable);
			
			// 位置情報とBluetoothのボタンがONになっている。
			SetActive(m_unlockButtonText2, (isEnabledLocation && isEnabledBluetooth && !m_unlocked && m_participatingIn));
			
			// 位置情報とBluetoothのボタンがONになっている。
			SetActive(m_unlockButtonText3, (isEnabledLocation && isEnabledBluetooth && m_unlocked));

			// Bluetoothがオフ
			SetActive(m_unlockButtonText5, (isEnabledLocation && !isEnabledBluetooth));
			
			// 位置情報がオフっている。
			SetActive(m_unlockButtonText4, !isEnabledLocation );
			
			// -zk_006-ダウンロードボタンのテキストを出し分けをする。			
			SetActive(m_downloadText1, !m_unlocked );
			SetActive(m_downloadText2,  m_unlocked );
		
			SetActive(m_descriptionText8, (!m_unlocked && !m_participatingIn && isEnabledLocation && isEnabledBluetooth && !bleEnabled));
			SetActive(m_descriptionText1, (!m_unlocked && !m_participatingIn && isEnabledLocation && isEnabledBluetooth && (bleEnabled)));
			SetActive(m_descriptionText3, (!m_unlocked && !m_participatingIn && isEnabledLocation && !isEnabledBluetooth));
			SetActive(m_descriptionText2, (!m_unlocked && !m_participatingIn && !isEnabledLocation));
			SetActive(m_descriptionText4,  (!m_unlocked && m_participatingIn));
			SetActive(m_descriptionText5,  (m_unlocked && isEnabledLocation && isEnabledBluetooth ));
			SetActive(m_descriptionText7,  (m_unlocked && isEnabledLocation && !isEnabledBluetooth ));
			SetActive(m_descriptionText6,  (m_unlocked && !isEnabledLocation));
			
			SetActive(m_unlockIcon, (isAvailable));
			
			// Annotation images are hidden once unlocked, whatever the device state.
			m_annotationImages.ForEach(
				(go) => 
				{
					go.SetActive(!m_unlocked);
				}
			);
		}
		
		/// <summary>
		/// Checks in a fixed order and acts on the first match: location off, then Bluetooth off,
		/// then unlocked, then participating. When both settings are on and neither flag is set,
		/// the tap only plays the sound. If the OS settings can be opened, m_openNowLoading runs
		/// first; otherwise an alert says what to enable.
		/// </summary>
		public void OnUnlock()
		{
			PlaySe(SoundManager.Se.Tap);
			if(Location.IsStatusOff()){				
        if (Location.IsEnabledSettings())
        {
          SafePerform(m_openNowLoading);
          Location.Settings();
        }
        else
        {
          ShowSettingAlertWindow(MdCollaboSettingAlertWindow.Type.Location);
        }
      } else if(Bluetooth.GetState() == Bluetooth.State.Off) {
        if (Bluetooth.IsEnabledSettings())
        {
          SafePerform(m_openNowLoading);
          Bluetooth.Settings();
        }
        else
        {
          ShowSettingAlertWindow(MdCollaboSettingAlertWindow.Type.Bluetooth);
        }
      } else if(true == m_unlocked) {
        // ここでプレイメソッドを呼び出す
        SafePerform(m_onPlay);
        // Playing also closes this window, but m_onClose is not passed to this Close.
        Close(true, true);
      }else if (m_participatingIn) {
        SafePerform(m_onUnlock);
      }
    }

    /// <summary>
    /// Builds the alert with the single No button row and hands it to the running scene. If the
    /// prefab lacks the alert component, it is destroyed and nothing is shown.
    /// </summary>
    void ShowSettingAlertWindow(MdCollaboSettingAlertWindow.Type type)
    {
      GameObject prefab = MdCollaboSettingAlertWindow.Build();
      if (prefab == null)
      {
        return;
      }
      MdCollaboSettingAlertWindow window = prefab.GetComponent<MdCollaboSettingAlertWindow>();
      if (window == null)
      {
        GameObject.Destroy(prefab);
        return;
      }
      window.SetType(type);
      window.SetButton(false);
      BaseScene.SetPopupRunningScene(prefab);
    }

    public void OnClose()
    {
      PlaySe(SoundManager.Se.Cancel);
      StartCloseAnimation();
			Close(m_onClose, true, true);
		}
		
		/// <summary>
		/// Overrides the base with an empty body, so the base's end-of-close handling does not run
		/// for this window.
		/// </summary>
		protected override void FinishedCloseAnimation()
		{
		}
		
		/// <summary>
		/// Only the first ShopIcon under this object is set up, matched to the shop progress with
		/// the same shop code. A shop that can neither open nor is open gets no user or progress,
		/// and its flare is hidden.
		/// </summary>
		void CreateShopIcon()
		{
			var components = gameObject.GetComponentsInChildren<ShopIcon>();
			if (components.Length < 1) {
				return; // ここに来る時はもう詰んでる。
			}
		
			var source = components[0];
		
			var progresses = HomeProxy.GetInstance.GetShopProgressesWithAttachProfit();
			var progress = progresses.Find( (a)=> a.GetShopCode() == source.GetShopCode());
			
			if (progress.CanOpen() || progress.IsOpen())
			{
				source.SetUser(RootProxy.GetInstance.GetUserProxy().GetUser());
				source.SetProgress(progress, true);
				// -zk_017-ハンバーガーアイコンのボタンがタッチされた時。
				source.SetOnTouched(OnHamburgerStage);
			} else {
				// アイコンが表示されない時、ちらつきを消す
				SetActive(m_shopIconFlare, false);
			}
		}
        
		// -zk_017-ヘルプウインドウ内でハンバーガーアイコンがタッチされた時。
		void OnHamburgerStage(int shopCode)
		{
			// Nothing happens without a registered handler; otherwise the shop code is forwarded
			// while this window is still up, and only then does it close.
			if (m_onHamburgerStage != null) {
				m_onHamburgerStage(shopCode);
				
				// ウインドウを閉じる。
				OnClose();
			}
		}

		protected override void FinishedOpenAnimation()
		{
			// m_onOpen therefore runs while the buttons are still not accepting input.
			SafePerform(m_onOpen);

			// -zk_003-スライドインが終わったら、ボタンを入力可能にする。
			base.FinishedOpenAnimation();
		}
	}
}

/*
 * Confirmation popup for an upgrade. SetUpgrade fills in the title, description, price and
 * required time from the given UpgradeVO and its next level. The first matching case wins: an
 * upgrade already in progress offers a gem-only time skip, a locked bonus offers a gem unlock, and
 * otherwise the next level's coin and gem prices are shown. SetIsLockedBonus and SetUnlockPriceGem
 * must be called before SetUpgrade, because their values are read only while SetUpgrade runs. OK
 * and Cancel close at once with their handle, while the close button plays the close animation
 * first.
 */
using UnityEngine;
using Core;
using Game.Common;
using UnityEngine.UI;
using Game.VO;

public class UpgradeWindow : BasePopup 
{
	#region Member val

	public static readonly string OK_HANDLE = "ok";
	public static readonly string CANCEL_HANDLE = "cancel";
	public static readonly string CLOSE_HANDLE = "close";



	/// <summary>
	/// Shows the combined coin-and-gem price. It is visible only when both amounts are positive;
	/// m_onlyCoin and m_onlyGem are the single-currency layouts.
	/// </summary>
	[SerializeField]
	private GameObject m_price;
	[SerializeField]
	private Text m_coinText;	///< コインを表示するテキスト
	[SerializeField]
	private Text m_gemText;		///< ジェムを表示するテキスト
	[SerializeField]
	private GameObject m_onlyCoin;
	[SerializeField]
	private Text m_onlyCoinText;
	[SerializeField]
	private GameObject m_onlyGem;
	[SerializeField]
	private Text m_onlyGemText;

	[SerializeField]
	private LocalizeText m_titleText;	///< タイトルテキスト
	[SerializeField]
	private LocalizeText m_descriptionText;	///< 説明テキスト

	[SerializeField]
	private Text m_hourText;	///< 時間を表示するテキスト
	[SerializeField]
	private Text m_minuteText;	///< 分を表示するテキスト
	[SerializeField]
	private Text m_secondText;	///< 秒を表示するテキスト

	[SerializeField]
	private Button m_okButton;		///< OKボタン
	[SerializeField]
	private Button m_cancelButton;	///< キャンセルボタン
	[SerializeField]
	private Button m_closeButton;	///< 閉じるボタン

	/// <summary>
	/// Holds the hour, minute and second texts. It stays hidden unless a positive required time is
	/// shown.
	/// </summary>
	[SerializeField]
	private GameObject m_time;
	#endregion // Membr val

	private UpgradeVO m_upgrade;
	/// <summary>
	/// Only takes effect when the current upgrade is a bonus that is not already upgrading.
	/// </summary>
	private bool m_isLockedBonus;
	/// <summary>
	/// Gem price shown in the locked-bonus case instead of the next level's own prices.
	/// </summary>
	private int m_unlockPriceGem;

	#region Method

	/// <summary>
	/// アップグレードウィンドウビルドメソッド
	/// </summary>
	public static GameObject Build()
	{
		BasePopup.Param param = new BasePopup.Param(true);
		GameObject popup = BasePopup.Build ("Prefab/Upgrade/Common/Upgrade_Window", param);
		return popup;
	}


	public void SetUpgrade(UpgradeVO value)
	{
		m_upgrade = value;
		// The texts are built here, once. Calling the other setters afterwards does not change
		// what is shown.
		UpdateParam();
	}

	public void SetIsLockedBonus(bool value)
	{
		m_isLockedBonus = value;
	}

	public void SetUnlockPriceGem(int value)
	{
		m_unlockPriceGem = value;
	}


	#endregion // Method

	#region Order controll

	protected override void OnSetListeners()
	{
		SetButtonListener(m_okButton,OnOk);
		SetButtonListener(m_cancelButton,OnCancel);
		SetButtonListener(m_closeButton,OnClose);
	}


	#endregion

	private void UpdateParam()
	{
		if (m_upgrade == null)
		{
			return;
		}

		// With no next level, nothing is filled in and the prefab's texts stay as they are.
		UpgradeVO next = m_upgrade.GetNext();
		if (next == null)
		{
			return; // 多分通らないはず。
		}

		string titleKey = string.Empty;
		int coin = 0;
		int gem = 0;

		// アップグレード中ならアップグレード時間短縮
		if (m_upgrade.IsUpgrading())
		{
			titleKey = "EVENT_666_SETCHIJIKANTANSHUKU";
			SetText (m_descriptionText,"EVENT_696_0OJIKANTANSHUKUSHIMASUKA");
			coin = 0;
			gem = next.GetNoTimeUpgradeGem();
		}
		else if(m_upgrade.IsBonus() && m_isLockedBonus)
		{
			titleKey = "COMMON_27_APPUGUREDO";
			SetText (m_descriptionText,"EVENT_697_0OANROKKUSHIMASUKA", Utils.GetLocalizationString(next.GetName()));
			coin = 0;
			gem = m_unlockPriceGem;
		}
		else
		{
			titleKey = "COMMON_27_APPUGUREDO";
			SetText (m_descriptionText,"EVENT_695_0OAPPUGUREDOSHIMASUKA", Utils.GetLocalizationString(next.GetName()));
			coin = next.GetPriceCoin();
			gem = next.GetPriceGem();
		}
		SetText (m_titleText,titleKey);
		SetPriceText (coin,gem);
		SetTimeText();
	}


	private void SetPriceText(int coin, int gem)
	{
		// コイン0以下ならジェムだけ
		if (coin <= 0) {
			SetActive (m_price, false);
			SetActive (m_onlyCoin, false);
			SetActive (m_onlyGem, true);
			SetText (m_onlyGemText, gem);
			return;
		}
		// Reached only when the coin price is positive.
		if (gem <= 0) {
			SetActive (m_price, false);
			SetActive (m_onlyCoin, true);
			SetActive (m_onlyGem, false);
			SetText (m_onlyCoinText, coin);
			return;
		}
			
		// コインとジェム両方
		SetActive (m_price, true);
		SetActive (m_onlyCoin, false);
		SetActive (m_onlyGem, false);
		SetText (m_coinText, coin);
		SetText (m_gemText, gem);
	}

	/// <summary>
	/// アップグレードに掛かる時間を表示
	/// </summary>
	private void SetTimeText()
	{
		// The time display is hidden first, so each early return below leaves it hidden.
		SetActive (m_time, false);
		if(m_upgrade == null)
		{
			return;
		}
			
		UpgradeVO next = m_upgrade.GetNext();
		if (next == null)
		{
			return;
		}

		// In the time-skip case the gem cost replaces the wait, so no required time is shown.
		if (m_upgrade.IsUpgrading()) 
		{
			return;
		}

		int reqTimeSecond = next.GetReqTime();
		if (reqTimeSecond <= 0) {
			return;	
		}

		SetActive (m_time, true);

		// Example: 3725 seconds gives hour 1, minute 62 - 60 = 2 and second 3725 - 120 - 3600 = 5,
		// shown as 01 02 05.
		int hour = reqTimeSecond/3600;
		int minute = (reqTimeSecond / 60) - (hour * 60);
		int second = reqTimeSecond - (60 * minute) - (hour * 3600);

		SetText(m_hourText, Core.Utils.ZeroPadding(hour,2));
		SetText(m_minuteText, Core.Utils.ZeroPadding(minute,2));
		SetText(m_secondText, Core.Utils.ZeroPadding(second,2));
	}


	#region Listener

	/// <summary>
	/// 「OK」ボタンを押した時の処理
	/// </summary>
	private void OnOk()
	{
		PlaySe (SoundManager.Se.Tap);
		Close(OK_HANDLE, true,true);
	}

	/// <summary>
	/// 「キャンセル」ボタンを押した時の処理
	/// </summary>
	private void OnCancel()
	{
		PlaySe (SoundManager.Se.Cancel);
		Close (CANCEL_HANDLE, true, true);
	}

	/// <summary>
	/// 「閉じる」ボタンを押した時の処理
	/// </summary>
	public void OnClose()
	{
		Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Cancel);

		// 閉じるアニメーション
		StartCloseAnimation ();
	}


	#endregion // Listener


	#region CallBacks

	/// <summary>
	/// オープンアニメーション終了時の処理
	/// </summary>
	protected override void FinishedOpenAnimation()
	{
		// Calls PauseOpenAnimation as soon as the open animation reports it has finished.
		PauseOpenAnimation ();
	}

	/// <summary>
	/// 閉じるアニメーション終了時の処理
	/// </summary>
	protected override void FinishedCloseAnimation()
	{
		// CLOSE_HANDLE is sent only after the animation, unlike OK and Cancel, which close at once
		// without it.
		Close (CLOSE_HANDLE, true, true);
	}

	#endregion // CallBack
}

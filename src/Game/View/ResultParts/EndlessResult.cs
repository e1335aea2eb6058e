/*
 * Shows the endless-mode result popup: Open fills the customer-count score and formatted play
 * time, and turns on the share-bonus gem icons. FinishedMaxComboSlideAnimation and
 * FinishedPerfectSlideAnimation each count up their statistic, print their bonus, add the bonus
 * onto the running score and show a bonus effect. They can also pause the popup's window animation
 * while doing so. SetRecord and SetPlayTime must be called before Open, because SetTexts and both
 * bonus handlers read m_recordVO and m_playTime. Share buttons capture a screenshot for the
 * handle's listener, and OnClose reports OK_HANDLE only once.
 */
using Core;
using Game.Common;
using Game.Lib;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.ResultParts
{
	/// <summary>
	/// App内特殊リザルトウインドウ
	/// </summary>
	public class EndlessResult : BasePopup
	{
		/// <summary>
		/// These handle strings are the keys given to Call and GetListener. OK_HANDLE is called on
		/// close, the three share handles pick the listener that receives the screenshot, and
		/// MOVIE_HANDLE is passed straight to Call.
		/// </summary>
		public static readonly string OK_HANDLE = "ok";
		public static readonly string FACEBOOK_HANDLE = "facebook";
		public static readonly string TWITTER_HANDLE = "twitter";
		public static readonly string LINE_HANDLE = "line";
		public static readonly string MOVIE_HANDLE = "movie";

		/// <summary>ポイント表示テキスト</summary>
		[SerializeField]
		private Game.View.Common.CountUp m_pointText = null;
		/// <summary>最大コンボ表示テキスト</summary>
		[SerializeField]
		private Game.View.Common.CountUp m_maxComboText = null;
		/// <summary>パーフェクト商品数表示テキスト</summary>
		[SerializeField]
		private Game.View.Common.CountUp m_perfectCountText = null;
		///// <summary>経過時間表示テキスト</summary>
		[SerializeField]
		private Text m_playTimeText = null;

		///// <summary>最大コンボボーナスポイントテキスト</summary>
		[SerializeField]
		private Text m_comboBonusText = null;
		///// <summary>パーフェクトボーナスポイントテキスト</summary>
		[SerializeField]
		private Text m_perfectBonusText = null;

		///// <summary>最大コンボボーナスアニメーション</summary>
		[SerializeField]
		private Animator m_maxComboBonusAnimation = null;
		///// <summary>パーフェクトボーナスアニメーション</summary>
		[SerializeField]
		private Animator m_perfectBonusAnimation = null;

		[SerializeField] private UnityEngine.UI.Button m_facebookButton = null;
		[SerializeField] private UnityEngine.UI.Button m_twitterButton = null;
		[SerializeField] private UnityEngine.UI.Button m_lineButton = null;
		[SerializeField] private UnityEngine.UI.Button m_movieButton = null;

		[SerializeField] private GameObject m_facebookGemIcon = null;
		[SerializeField] private GameObject m_twitterGemIcon = null;
		[SerializeField] private GameObject m_lineGemIcon = null;
		[SerializeField] private GameObject m_movieGemIcon = null;

		///// <summary>コンボエフェクト</summary>
		[SerializeField]
		private GameObject m_comboBonusEffect = null;
		///// <summary>パーフェクトボーナス</summary>
		[SerializeField]
		private GameObject m_perfectBonusEffect = null;

		private CookingRecordVO m_recordVO;
		/// <summary>経過時間</summary>
		private float m_playTime;
		/// <summary>
		/// Set by OnClose and cleared by Open, so repeated close requests call OK_HANDLE and Close
		/// only once per opening.
		/// </summary>
		private bool m_isClose;

		public static GameObject Build()
		{
			return BasePopup.BuildNonModal("Prefab/Result/EndlessResult", true);
		}

		public void SetRecord(CookingRecordVO record)
		{
			this.m_recordVO = record;
		}

		public void SetPlayTime(float v)
		{
			m_playTime = v;
		}

		protected override void OnSetListeners()
		{
			SetButtonListener(m_facebookButton, OnShareFacebook);
			SetButtonListener(m_twitterButton, OnShareTwitter);
			SetButtonListener(m_lineButton, OnShareLine);
			SetButtonListener(m_movieButton, OnShareMovie);
		}

		private void OnShareFacebook()
		{
			OnShare(FACEBOOK_HANDLE);
		}

		private void OnShareTwitter()
		{
			OnShare(TWITTER_HANDLE);
		}

		private void OnShareLine()
		{
			OnShare(LINE_HANDLE);
		}

		private void OnShare(string handle)
		{
			PlaySe(SoundManager.Se.Tap);
			// The screenshot goes to whatever listener was registered under the same handle
			// string, so each SNS button needs its own listener.
			CaptureScreenshot(handle, GetListener(handle));
		}

		private void OnShareMovie()
		{
			PlaySe(SoundManager.Se.Tap);
			Call(MOVIE_HANDLE);
		}

		/// <summary>
		/// 最大コンボボーナス演出終了
		/// </summary>
		protected void FinishedMaxComboSlideAnimation()
		{
			m_maxComboText.SetNum(m_recordVO.GetMaxCombo());
			m_maxComboText.SetAnimationTime(0.5f);
			m_maxComboText.StartCountUp();

			// 最大コンボボーナス表示
			int bonus = m_recordVO.GetExtraMaxComboBonus();
			SetText(m_comboBonusText, bonus);

			// 最大コンボが1以上の場合のみ
			if (m_recordVO.GetMaxCombo() > 0)
			{
				// The window animation is paused only when there is a combo to show, but the
				// restart below is scheduled either way, one second later.
				StopAnimation();
			}
			DelayAndRun(1f, RestartAnimation);
			// 演出
			m_maxComboBonusAnimation.enabled = true;

			// Setting the start value to the current number makes the count-up run from the shown
			// score to score plus bonus, for example 120 with a bonus of 30 counts 120 to 150.
			m_pointText.SetDefaultNum(m_pointText.GetNum());
			m_pointText.SetNum(m_pointText.GetNum() + bonus);
			m_pointText.StartCountUp();

			BonusEffect(m_comboBonusEffect, bonus);
		}

		/// <summary>
		/// パーフェクトボーナス演出終了
		/// </summary>
		protected void FinishedPerfectSlideAnimation()
		{
			m_perfectCountText.SetNum(m_recordVO.GetPerfectCount());
			m_perfectCountText.SetAnimationTime(0.5f);
			m_perfectCountText.StartCountUp();

			// パーフェクトボーナス表示
			int bonus = m_recordVO.GetExtraPerfectBonus();
			SetText(m_perfectBonusText, bonus);

			// パーフェクト数が1以上の場合のみ
			if (m_recordVO.GetPerfectCount() > 0)
			{
				StopAnimation();
			}

			// 演出
			m_perfectBonusAnimation.enabled = true;

			// Same accumulation as the max-combo handler, so if that ran first this bonus counts
			// up on top of its result.
			m_pointText.SetDefaultNum(m_pointText.GetNum());
			m_pointText.SetNum(m_pointText.GetNum() + bonus);
			m_pointText.StartCountUp();

			BonusEffect(m_perfectBonusEffect, bonus);
		}

		private void BonusEffect(GameObject go, int bonus)
		{
			SetActive(go, true);
			// The bonus figure is written into the first Text found under the effect object after
			// it is activated.
			Text text = go.GetComponentInChildren<Text>();
			SetText(text, bonus);
		}

		protected override void FinishedOpenAnimation()
		{
			// Pauses the window animation once opening ends. RestartAnimation re-enables it when
			// the max-combo handler's one-second delay runs out.
			StopAnimation();
		}

		private void RestartAnimation()
		{
			if (m_windowAnimation == null)
				return;

			m_windowAnimation.enabled = true;
		}

		private void StopAnimation()
		{
			if (m_windowAnimation == null)
				return;

			m_windowAnimation.Stop();
			m_windowAnimation.enabled = false;
		}

		public void Open()
		{
			m_isClose = false;
			SetTexts();
			UpdateSnsGemIcon();
		}

		public void UpdateSnsGemIcon()
		{
			// A missing preference defaults to true, so each gem icon shows until that SNS's
			// share-bonus key has been stored as false.
			SetActive(m_facebookGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.FACEBOOK), true));
			SetActive(m_twitterGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.TWITTER), true));
			SetActive(m_lineGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.LINE), true));
			SetActive(m_movieGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.EVERY_PLAY), true));
		}

		private void SetTexts()
		{
			m_pointText.SetNum(m_recordVO.GetCompleteCustomerCount());
			m_pointText.StartCountUp();

			// The cast happens before the division. For 125.5 seconds this gives minute 2, seconds
			// 5, and below 50 hundredths, shown as 02:05:50.
			int playMinute = (int)m_playTime / 60;
			int playSeconds = (int)m_playTime % 60;
			// The third field is the fractional part times 100, so it holds two-digit hundredths
			// of a second.
			int playMilliseconds = (int)((m_playTime - (int)m_playTime) * 100);
			string minute = Core.Utils.ZeroPadding(playMinute, 2);
			string seconds = Core.Utils.ZeroPadding(playSeconds, 2);
			string milliseconds = Core.Utils.ZeroPadding(playMilliseconds, 2);
			SetText(m_playTimeText, minute + ":" + seconds + ":" + milliseconds);
		}

		public void OnClose()
		{
			if (m_isClose)
				return;

			Call(OK_HANDLE);
			m_isClose = true;
			Close(true, true);
		}
	}
}

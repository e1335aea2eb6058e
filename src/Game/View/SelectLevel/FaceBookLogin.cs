/*
 * Ranking-style window, used through IRankingWindow, that shows the player's own record for a shop
 * level and offers Facebook sign-in. The caller sets the shop master and ranking parameter, then
 * Open asks m_updateRanking for data. SetRanking with a list picks the player's own entry and
 * fills the UI in a coroutine. Closing goes through the window animation when there is one, and
 * FinishedCloseAnimation chooses the close listener. After LoginFaceBook it chooses the
 * Facebook-login-change listener instead of the normal one.
 */
using Core;
using Game.Common;
using Game.VO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.SelectLevel
{
public class FaceBookLogin : BasePopup, IRankingWindow
{
	// タイトル
	[SerializeField] private LocalizeText m_titleText = null;
	// ショップレベル
	[SerializeField] private Text m_stageLevelText = null;
	// 売上
	[SerializeField] private Text m_scoreText = null;
	// 売上(ランキング外)
	[SerializeField] private Text m_noScoreText = null;
	// 金
	[SerializeField] private Text m_coinText = null;
	// コンボ
	[SerializeField] private Text m_comboText = null;
	// ベリーグッド
	[SerializeField] private Text m_perfectText = null;
	// おうちボタン
	[SerializeField] private GameObject m_homeButton = null;
	// もどるボタン
	[SerializeField] private GameObject m_backButton = null;
	// エンドレスタイトル
	[SerializeField] private GameObject m_endlessTitle = null;
	// スコアタイトル
	[SerializeField] private GameObject m_scoreTitle = null;
	// 時計アイコン
	[SerializeField] private GameObject m_clockIcon = null;
	// プレイタイム
	[SerializeField] private Text m_playTimeText = null;
	// フェイスブックサインインボタン
	[SerializeField] private GameObject m_signInButton = null;
	// サインイン中を表示するテキスト
	[SerializeField] private GameObject m_signInText = null;
	// タイトルの背景
	[SerializeField] private GameObject m_titleBg = null;
	// イベントの時のタイトルの背景
	[SerializeField] private GameObject m_eventTitleBg = null;
	// イベント実行中かどうか
	[SerializeField] private GameObject m_eventFlag = null;
	
	// ショップ
	private ShopMasterVO m_shopMaster;
	// ショップレベルのランキングパラメータ
	private ShopLevelRankingParamVO m_shopLevelRankingParam;
	// ランキング
	private RankingVO m_ranking;
	// ランキング更新
	private Action<ShopLevelRankingParamVO> m_updateRanking;
	// ランクアップ演出かどうか
	private bool m_isRankupEffect;
	// ランキングイベント
	private RankingEventVO m_rankingEvent;
	// サインイン中かどうか
	private bool m_isLoggined;

	/// <summary>
	/// フェイスブックに接続ボタン処理
	/// </summary>
	public void LoginFaceBook()
	{
		// The flag makes FinishedCloseAnimation hand the close to the CHANGE_FACEBOOK_LOGIN_HANDLE
		// listener instead of CLOSE_HANDLE.
		m_isLoggined = true;
		OnClose();
	}

	public static GameObject Build()
	{
		return BasePopup.Build("Prefab/Common/Window/FaceBookLogin");
	}

	/// <summary>
	/// ウインドウを開く
	/// </summary>
	/// <param name="isRankupEffect">ランクアップ演出をするかどうか</param>
	public void Open(bool isRankupEffect = false)
	{
		m_isRankupEffect = isRankupEffect;
		PlayOpenAnimation();
		// The stored ranking parameter is passed back to the update callback, which is expected to
		// answer through one of the SetRanking overloads.
		SafePerform(m_updateRanking, m_shopLevelRankingParam);
	}

	protected override void Initialize()
	{
	}

	public void SetShopMaster(ShopMasterVO value)
	{
		m_shopMaster = value;
	}

	public void SetShopLevelRankingParam(ShopLevelRankingParamVO value)
	{
		m_shopLevelRankingParam = value;
	}

	/// <summary>
	/// 自分のランキングを返す
	/// </summary>
	private RankingVO GetOwnRanking(List<RankingVO> rankings)
	{
		// A null list, an empty list, or a list without the player's entry all give an empty
		// RankingVO, so UpdateUI always has an object to read.
		if (rankings == null || rankings.Count == 0)
			return new RankingVO();

		foreach (var ranking in rankings)
		{
			if (ranking.IsOwn())
				return ranking;
		}
		return new RankingVO();
	}

	public void SetRanking(List<RankingVO> rankings)
	{
		m_ranking = GetOwnRanking(rankings);
		// Only this overload refreshes the UI. UpdateUI dereferences m_shopMaster and
		// m_shopLevelRankingParam, so both must be set beforehand.
		StartCoroutine(UpdateUI());
	}

	public void SetRanking(RankingVO value)
	{
		m_ranking = value;
	}

	public void SetUpdateRanking(Action<ShopLevelRankingParamVO> value)
	{
		m_updateRanking = value;
	}

	/// <summary>
	/// 見た目を更新
	/// </summary>
	private IEnumerator UpdateUI()
	{
		// タイトルを更新
		string title = m_shopMaster.GetShopName();
		SetText(m_titleText, title);
		SetActive(m_titleBg, m_rankingEvent == null);
		SetActive(m_eventTitleBg, m_rankingEvent != null);
		SetActive(m_eventFlag, m_rankingEvent != null);

		// ショップレベルを設定
		int shopLevel = m_shopLevelRankingParam.GetShopLevel();
		bool isExtra = m_shopLevelRankingParam.IsExtra();
		if (isExtra)
		{
			// Extra levels are shown offset by 40, so level 5 displays as "45".
			shopLevel += 40;
		}
		SetExtraIcons(isExtra);
		SetText(m_stageLevelText, Core.Utils.ZeroPadding(shopLevel, 2));

		// A score of 0 or less counts as no score and switches to the placeholder text.
		bool hasScore = m_ranking.GetScore() > 0;
		SetActive(m_scoreText, hasScore);
		SetActive(m_noScoreText, !hasScore);

		// Waits one frame after switching the score texts' visibility, before filling them.
		yield return null;

		if (!hasScore)
		{
			SetNoRankingText();
			yield break;
		}

		SetRankingText(isExtra);
	}

	/// <summary>
	/// ランキング内のテキスト設定
	/// </summary>
	private void SetRankingText(bool isExtra)
	{
		// ステージランキングデータを表示
		SetText(m_scoreText, m_ranking.GetScore());
		SetText(m_coinText, m_ranking.GetCoin());
		SetText(m_playTimeText, string.Empty);

		// For extra levels the coin field is cleared and the play time is shown instead.
		if (isExtra)
		{
			SetText(m_coinText, string.Empty);
			SetText(m_playTimeText, Core.Utils.GetPlayTimeString(m_ranking.GetPlayTime()));
		}

		SetText(m_comboText, m_ranking.GetComboCount());
		SetText(m_perfectText, m_ranking.GetPerfectCount());
	}

	/// <summary>
	/// ランキング外のテキスト設定
	/// </summary>
	private void SetNoRankingText()
	{
		// ランキング内だがスコアがない場合の表示
		SetText(m_noScoreText, "------");
		SetText(m_coinText, 0);
		SetText(m_comboText, 0);
		SetText(m_perfectText, 0);
	}

	/// <summary>
	/// キャンセルボタン
	/// </summary>
	public void OnCloseButton()
	{
		PlaySe(SoundManager.Se.Cancel);
		OnClose();
	}

	/// <summary>
	/// ウインドウを閉じる
	/// </summary>
	private void OnClose()
	{
		// With no window animation FinishedCloseAnimation runs at once; otherwise the animation
		// plays and ends in FinishedCloseAnimation.
		if (m_windowAnimation == null)
		{
			FinishedCloseAnimation();
			return;
		}
		m_windowAnimation.enabled = true;
	}

	/// <summary>
	/// プレイボタン
	/// </summary>
	public void OnPlay()
	{
		// During a rank-up effect the play button just closes the window instead of calling
		// PLAY_HANDLE.
		if (m_isRankupEffect)
		{
			OnClose();
		}
		else
		{
			Call(RankingWindow.PLAY_HANDLE);
		}
	}

	/// <summary>
	/// フェイスブックボタン
	/// </summary>
	public void OnFaceBook()
	{
		Call(RankingWindow.LOGIN_FACEBOOK_HANDLE);
	}

	/// <summary>
	/// おうちに戻るボタン
	/// </summary>
	public void OnBackHome()
	{
		PlaySe(SoundManager.Se.Tap);
		// The home listener is called before closing, and the close then still goes through
		// FinishedCloseAnimation.
		Call(RankingWindow.HOME_HANDLE);
		OnClose();
	}

	protected override void FinishedOpenAnimation()
	{
		Call(RankingWindow.FINISHED_START_ANIMATION);
		if (m_windowAnimation == null)
			return;
		// The animator is stopped and disabled so it stays paused after opening until OnClose
		// enables it again.
		m_windowAnimation.Stop();
		m_windowAnimation.enabled = false;
	}

	protected override void FinishedCloseAnimation()
	{
		MyMonoBehaviour.Callback handle = GetListener(RankingWindow.CLOSE_HANDLE);
		// CLOSE_HANDLE is the default, and it is replaced only after LoginFaceBook has set the
		// flag.
		if (m_isLoggined)
		{
			handle = GetListener(RankingWindow.CHANGE_FACEBOOK_LOGIN_HANDLE);
		}
		Close(handle, true, true);
	}

	public void SetRankingEvent(RankingEventVO value)
	{
		m_rankingEvent = value;
	}

	/// <summary>
	/// This method, ShowSnsButtons and UpdateSnsGemIcon do nothing in this window.
	/// </summary>
	public void SetPreRank(int value)
	{
	}

	public void ShowSnsButtons()
	{
	}

	public void UpdateSnsGemIcon()
	{
	}

	public void HideHomeButton()
	{
		SetActive(m_homeButton, false);
	}

	public void HideBackButton()
	{
		SetActive(m_backButton, false);
	}

	/// <summary>
	/// エクストラ用の追加表示
	/// </summary>
	private void SetExtraIcons(bool isEndless)
	{
		SetActive(m_endlessTitle, isEndless);
		SetActive(m_clockIcon, isEndless);
		SetActive(m_scoreTitle, !isEndless);
	}

	public void SetIsFacebookLogin(bool value)
	{
		// The sign-in button and the signed-in text are shown exclusively of each other.
		SetActive(m_signInButton, !value);
		SetActive(m_signInText, value);
	}
}
}

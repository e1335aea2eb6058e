/// <summary>
/// お店立ちゃんのゲーム記録
/// </summary>
/// 
using System;
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace Game.VO
{
	/// <summary>
	/// Accumulates one stage's play while it runs (profit, combos, evaluations, repair spending and
	/// customer records) and keeps snapshots of the user and shop values from before play. It then
	/// packs them into the log structs below. CalcScore refreshes the running score whenever
	/// profit, the peak combo or an evaluation changes, and GetResultScore gives the same sum on
	/// demand.
	/// </summary>
	[Serializable]
	public class CookingRecordVO
	{
		/// <summary>
		/// Normal-play log built by CreateCurrentResult; coin holds the profit before repairs, and
		/// repair spending is reported separately in paid_repair_coin.
		/// </summary>
		[Serializable]
		public struct Results
		{
			public int						play_start;		//do 	質量が流した時間（ミリ秒）
			public int						play_end;		//du 	終了した時間（ミリ秒）
			public double					play_time;		//dp	階段にいる時間(秒)
			public int						shop_code;		//t 	1	ShopMaster-code
			public int						level;			//l 	1	画面上のレベル
			public int						score;			//p	200	獲得スコア
			public bool						cleared;		//=> building-starだったけど使わないからオミット
			public int						coin;			//c	630	稼いだコイン
			public int						exp;			//e	20	成長値
			public int						used_bonus;		//b	0	ボーナス使った数
			public int						customer_count;	//cu	4	接客したお客さんの数（時間切れは含まない）
			public int						perfect_count;	//pe	2	最高評価の回数
			public int						excellent_count;//ex	1	2番目評価の回数
			public int						great_count;	//g	0	3番目評価の回数
			public int						good_count;		//go	1	4番目評価の回数
			public int						none_count;		//n	0	5番目評価の回数
			public int						miss_count;		//m	0	時間切れだったお客さんの数
			public int						combo_count;	//co	3	獲得コンボ数
			public int						disposed_count;	//d	0	捨てた物の数
			public string					movie_url;		//mu	”/v/9RkFk8sy”	
			public int						paid_repair_coin;//pa	30	コイン支払いの修理で使ったコイン
			public int						log_index;		//li	1	ログ出力の順序
			public string					master_version;	//mv	”1.23.0”	ゲーム開始時
			public int						event_code;		//E,
			public CollectItemData[]		collect_item;	//si:[{”c":1,"n":13},{”c":20,”n":83},{”c":”30”,”n":8}]
		}

		/// <summary>
		/// Endless-mode log from CreateCurrentExtraResult: level is fixed at 1, score is
		/// GetExtraResultScore, and it has no coin, exp, event or collect-item fields.
		/// </summary>
		public struct ExtraResults // エンドレスのログ情報
		{
			public int						play_start;		//do 	質量が流した時間（ミリ秒）
			public int						play_end;		//du 	終了した時間（ミリ秒）
			public int						shop_code;		//t 	1	ShopMaster-code
			public int						level;			//l 	1	画面上のレベル
			public int						score;			//p	200	獲得スコア
			public int						used_bonus;		//b	0	ボーナス使った数
			public int						customer_count;	//cu	4	接客したお客さんの数（時間切れは含まない）
			public int						perfect_count;	//pe	2	最高評価の回数
			public int						excellent_count;//ex	1	2番目評価の回数
			public int						great_count;	//g	0	3番目評価の回数
			public int						good_count;		//go	1	4番目評価の回数
			public int						none_count;		//n	0	5番目評価の回数
			public int						miss_count;		//m	0	時間切れだったお客さんの数
			public int						combo_count;	//co	3	獲得コンボ数
			public int						disposed_count;	//d	0	捨てた物の数
			public string					movie_url;		//mu	”/v/9RkFk8sy”	
			public int						log_index;		//li	1	ログ出力の順序
			public string					master_version;	//mv	”1.23.0”	ゲーム開始時
			public double					play_time;		//dp	階段にいる時間(秒)
		}


		/// <summary>
		/// Collaboration log from CreateCurrentCollaboResult; unlike Results it carries
		/// collabo_code and has no good_count, used_bonus, repair or movie fields.
		/// </summary>
		public struct CollaboResults
		{
			public int							play_start;			//整数	ログ格納単位でログ内を順序を保って並べる為に使用します	質量が流した時間（ミリ秒）
			public int							play_end;			//整数	やがて	質量が流した時間（ミリ秒）
			public double						play_time;			//float	階段にいる時間	～	ゲーム開始から終了までの時間(秒)
			public int							collabo_code;		//整数	1～2	該当するCooking-Master-codeを送る。	コラボコード
			public int							shop_code;			//整数	1固定	ゲストキャラを一律にしたい為、ここは固定で。
			public int							level;				//整数	1～	１画面共通	画面上のレベル
			public int							score;				//整数		総合得点（金額×10+コンボ数×50+評価済みの物、最大100%付与される）	コラボ用スコアは１画面のみなのでここは合計値を送る。
			public bool							cleared;			//bool	True/False	１	クリアしたが否か	0か１で送る
			public int							coin;				//整数	-1000～9999	-1000～9999	ここはコインを差し引かず０～の表記で良いかも。また、マイナスを送る場合は -1000～で話してください。 塔を直したりに利用可と良いかも。（塔の回復は、うちのコインがかかるだけの話し？それ以外の作用は、ちゃんとコインも減ったことになるはず）  ボーナスが1.1倍になっています。	コイン
			public int							exp;				//整数	0～	ここは最終計算の1.1倍の場所もあるので送り忘れないように。	得た成長値	※表記なしです。ゲーム終了後のリザルトに合わせて成長値加算
			public int							customer_count;		//整数	1～		お客数
			public int							perfect_count;		//整数	0～		パーフェクト数
			public int							excellent_count;	//整数	0～		エクセレント数
			public int							great_count;		//整数	0～		グレート数
			public int							none_count;			//整数	0～		ナッシング数
			public int							miss_count;			//整数	0～		タイムアップ数
			public int							combo_count;		//整数
			public int							disposed_count;		//整数	0～		最後のみなので報酬時の言葉引き継ぎ用の報告データ
		}

		public struct CollaboMovieData
		{
			public int				play_end;		//du 	終了した時間（ミリ秒）
			public int				collabo_code;	//t 	1	CollaboMaster-code
			public int				level;			//l 	1	画面上のレベル
			public int				score;			//p	200	獲得スコア
			public string			movie_url;		//mu	”/v/9RkFk8sy”	
		}

		/// <summary>
		/// Filled for both normal play (CreateMovieData) and endless play (CreateExtraMovieData).
		/// </summary>
		public struct MovieData
		{
			public int				play_end;		//du 	終了した時間（ミリ秒）
			public int				shop_code;		//t 	1	ShopMaster-code
			public int				level;			//l 	1	画面上のレベル
			public int				score;			//p	200	獲得スコア
			public string			movie_url;		//mu	”/v/9RkFk8sy”	
		}

		/// <summary>
		/// GetCollectItemDatas makes one entry per collect-item master and takes count from
		/// GetItemCount.
		/// </summary>
		public struct CollectItemData
		{
			public int				code;			//c	1	CollectItemMaster-code
			public int				count;			//n	13	達成条件回数
		}

		public struct PlayLog
		{
			public bool				isEndless;
			public ExtraResults		extraResults;
			public Results			results;
		}

		private struct CalcResultScore
		{
			public int	coinScore;
			public int	comboScore;
			public int	perfectScore;
			public int	resultScore;
		}

		/// <summary>
		/// Result score weights: each coin of profit scores 10, each step of the reported peak
		/// combo 50, and each perfect 77.
		/// </summary>
		private static readonly int	COIN_POINT				= 10;
		private static readonly int	MAX_COMBO_POINT			= 50;
		private static readonly int	PERFECT_POINT			= 77;
		/// <summary>
		/// Endless-mode rates; the products are cast to int, so 9 perfects add 0 and a peak combo
		/// of 25 adds 2.
		/// </summary>
		private static readonly float	EXTRA_MAX_COMBO_POINT_RATE
															= 0.1f;		//	報酬画面に追加加算する	10％	獲得仕組みを使った人だけのボーナス加算の為まだトータルへはいれない。	（表記２桁に略式したにする）
		private static readonly float EXTRA_PERFECT_POINT_RATE
															= 0.1f;	//	報酬画面に追加加算する	10％	獲得仕組みを使った人だけのボーナス加算の為まだトータルへはいれない。	（表記２桁に略式したにする）
		
		private string		m_movieUrl					= string.Empty;		//mu	”/v/9RkFk8sy”
		private int			m_profit;			// コインスコア
		private int			m_useBonusCount;	//b	0	ボーナス使った数
		private int			m_totalCustomerCount;					//cu	4	接客したお客さんの数

		/// <summary>
		/// Customers served without missing. Compared with m_totalCustomerCount, it gives the miss
		/// and failure counts and decides IsFullCombo.
		/// </summary>
		private int			m_completeCustomerCount;				//cu	4	接客したお客さんの数（MISS以外）
		private int			m_maxComboCount;					//co	3	獲得コンボ数
		/// <summary>
		/// Running combo, set back to 0 by ResetComboCount, while m_maxComboCount keeps the highest
		/// value it reached.
		/// </summary>
		private int			m_comboCount;						//co	
		private int			m_perfectCount;						//pe	2	最高評価の回数
		private int			m_exelentCount;						//ex	1	パーフェクトの回数
		private int			m_greatCount;						//g	0	2番目評価の回数
		private int			m_goodCount;						//go	1	3番目評価の回数
		private int			m_noneCount;						//n	0	4番目評価の回数
		/// <summary>
		/// Written by CalcScore; it equals GetResultScore as of the last change to profit, peak
		/// combo or evaluations.
		/// </summary>
		private int			m_currentScore;						//
		private bool		m_isResetCombo;						//MISSとは限らないのでリセット用のフラグを使用
		private int			m_preRankingRank;					//前回の順位
		private int			m_rankingRank;						//現在の順位
		private int			m_gainExp;							//獲得経験値
		private int			m_startTime;						//ゲーム開始時間
		private int			m_finishTime;						//ゲーム終了時間
		private int			m_totalRepairCost;					//総修理コスト・修理で使った総コイン
		private int			m_disposedCount;					//捨てた物の数

		private string							m_masterVersion			= string.Empty;
		private List<CollectItemMasterVO>		m_collectItemMasters	= new List<CollectItemMasterVO>();
		private List<CustomerRecordVO> 			m_customerRecords		= new List<CustomerRecordVO>();

		private bool		m_isLevelUp;						//	お店レベルがあがったか
		private int			m_preTotalStarNum;					//	レベルアップ前の全店舗のスター数
		private int			m_preUserLevel;						// 	プレイ前のユーザレベル
		private long		m_preExp;							// 	プレイ前の経験値
		private int			m_preHighScore;						//	直前のハイスコア
		private int			m_preStarNum;						//	直前の獲得星
		private RankupMasterVO	m_preRankupMaster;				//	前回のランクアップ情報
		private ShopProgressVO	m_shopProgress;					// 挑戦したお店（ナンバー用）
		private ShopLevelProgressVO	m_shopLevelProgress;		// 挑戦したお店（店舗個別用）
		private RankingEventVO	m_eventInSession;				//開催中のイベント
		private float			m_playTime;						//	プレイ時間
		private MdCollaboVO		m_mdCollabo;					//	Mdコラボ
		private CollaboVO		m_collabo;						//	コラボ

		/// <summary>
		/// Captures the user's level, experience and rank-up master as they were before play; a
		/// null user leaves them at their defaults.
		/// </summary>
		public void SetUser(UserVO value)
		{
			if (value == null) { return; }
			m_preUserLevel		= value.GetLevel();
			m_preExp			= value.GetExp();
			m_preRankupMaster	= value.GetRankupMaster();
		}

		public void SetEventInSession(RankingEventVO value) { m_eventInSession = value; }
		public RankingEventVO GetRankingEvent() { return m_eventInSession; }
		public bool IsRankingEvent() { return m_eventInSession != null; }

		public void SetCollectItemMasters(List<CollectItemMasterVO> values) { m_collectItemMasters = values; }

		public RankupMasterVO GetPreRankupMaster() { return m_preRankupMaster; }
		public int GetPreUserLevel() { return m_preUserLevel; }
		public long GetPreExp() { return m_preExp; }

		public void SetMasterVersion(string value) { m_masterVersion = value; }

		public void SetTotalCustomerCount(int value) { m_totalCustomerCount = value; }
		public void SetPreRankingRank(int value) { m_preRankingRank = value; }
		public int GetPreRankingRank() { return m_preRankingRank; }

		/// <summary>
		/// Copies the high score and star count the progress holds at this call. Calling it before
		/// this play's results reach the progress makes them the pre-play values used by
		/// IsNewHighScore and GetPreStarNum.
		/// </summary>
		public void SetShopLevelProgress(ShopLevelProgressVO value)
		{
			m_shopLevelProgress = value;
			if (m_shopLevelProgress == null) { return; }
			m_preHighScore	= m_shopLevelProgress.GetHighScore();
			m_preStarNum	= m_shopLevelProgress.GetClearStarNum();
		}

		/// <summary>
		/// Copies the shop's total star count at this call; GetGainStar subtracts it from the total
		/// read later.
		/// </summary>
		public void SetShopProgress(ShopProgressVO value)
		{
			m_shopProgress	= value;
			if (m_shopProgress == null) { return; }
			m_preTotalStarNum	= m_shopProgress.GetClearStarNum();
		}

		public void SetMdCollabo(MdCollaboVO value) { m_mdCollabo = value; }
		public void SetCollabo(CollaboVO value) { m_collabo = value; }

		/// <summary>
		/// A Md collaboration takes precedence over a plain collaboration; the result is 0 when
		/// neither is set.
		/// </summary>
		public int GetCollaboCode()
		{
			if (m_mdCollabo != null) { return m_mdCollabo.GetCode(); }
			if (m_collabo != null) { return m_collabo.GetCode(); }
			return 0;
		}

		public bool IsMdCollabo() { return m_mdCollabo != null; }

		public bool IsCollabo()
		{
			if (m_shopProgress == null) { return false; }
			return m_shopProgress.IsCollabo();
		}

		/// <summary>
		/// Stars come from the level progress applied to GetResultScore, capped at 1 for a
		/// collaboration shop; the result is 0 without level progress.
		/// </summary>
		public int GetStarNum()
		{
			if (m_shopLevelProgress == null) { return 0; }
			if (IsCollabo()) {
				return Mathf.Min(1, m_shopLevelProgress.CalculateStarNum(GetResultScore()));
			}
			return m_shopLevelProgress.CalculateStarNum(GetResultScore());
		}

		public int GetEarningsStar1()
		{
			if (m_shopLevelProgress == null) { return 0; }
			return m_shopLevelProgress.GetEarningsStar1();
		}

		public int GetEarningsStar2()
		{
			if (m_shopLevelProgress == null) { return 0; }
			return m_shopLevelProgress.GetEarningsStar2();
		}

		public int GetEarningsStar3()
		{
			if (m_shopLevelProgress == null) { return 0; }
			return m_shopLevelProgress.GetEarningsStar3();
		}

		public bool IsClear()
		{
			if (m_shopLevelProgress == null) { return false; }
			return m_shopLevelProgress.IsClear(GetResultScore());
		}

		/// <summary>
		/// Coin kept after repairs; it can go negative because only m_profit is clamped. Example:
		/// profit 40 and repairs 60 give -20.
		/// </summary>
		public int GetCoin() { return m_profit - m_totalRepairCost;}
		public int GetProfit() { return m_profit; }
		/// <summary>
		/// The stage's sales: the profit before repair spending, as sent for a collaboration stage.
		/// </summary>
		public int GetSales() { return GetProfit(); }

		/// <summary>
		/// Profit never drops below 0, and the score is recomputed. Example: profit 20 followed by
		/// DisposedCoin(30) leaves profit 0, not -10.
		/// </summary>
		public void AddProfit(int value)
		{
			m_profit = Mathf.Max(0, m_profit + value);
			CalcScore();
		}

		public int GetUseBonusCount() { return m_useBonusCount;}
		public void AddUseBonusCount(int value) { m_useBonusCount += value;}

		public int GetTotalCustomerCount() { return m_totalCustomerCount; }
		public int GetCompleteCustomerCount() { return m_completeCustomerCount; }
		public void AddCompleteCustomerCount() { m_completeCustomerCount++; }
		public int GetCombo() { return m_comboCount; }
		/// <summary>
		/// A peak combo of 0 or 1 is reported as 0, so a lone success earns no combo bonus; a peak
		/// of 5 stays 5 and is worth 250 points.
		/// </summary>
		public int GetMaxCombo() { return (m_maxComboCount <= 1) ? 0 : m_maxComboCount; }
		public int GetExtraMaxComboBonus() { return (int)(GetMaxCombo() * EXTRA_MAX_COMBO_POINT_RATE); }

		/// <summary>
		/// The score is recomputed only when the running combo sets a new peak, since only the peak
		/// feeds the score.
		/// </summary>
		public void AddComboCount()
		{
			m_comboCount++;
			if (m_maxComboCount < m_comboCount) {
				m_maxComboCount		= m_comboCount;
				CalcScore();
			}
		}

		/// <summary>
		/// Does nothing at 0, so a reset before any combo has started does not mark the combo as
		/// broken.
		/// </summary>
		public void ResetComboCount()
		{
			if (m_comboCount == 0) { return; }
			m_comboCount		= 0;
			m_isResetCombo		= true;
		}

		/// <summary>
		/// A full combo needs every counted customer served and no combo ever reset. Example: total
		/// 8, complete 8 and one earlier reset give false.
		/// </summary>
		public bool IsFullCombo()
		{
			if (m_completeCustomerCount != m_totalCustomerCount) { return false; }
			return !m_isResetCombo;
		}

		/// <summary>
		/// Unlike GetMissCount, this result is not clamped at 0.
		/// </summary>
		public int GetFailureCustomerCount() { return GetTotalCustomerCount() - GetCompleteCustomerCount(); }
		public string GetFailureCustomerCountStr() { return GetFailureCustomerCount().ToString(); }

		public int GetShopCode()
		{
			if (m_shopLevelProgress == null) { return 0; }
			return m_shopLevelProgress.GetShopCode();
		}

		public int GetLevel()
		{
			if (m_shopLevelProgress == null) { return 0; }
			return m_shopLevelProgress.GetLevel();
		}

		private void CalcScore()
		{
			m_currentScore		= GetCoinBonus() + GetComboBonus() + GetPerfectBonus();
		}

		public int GetCurrentScore()
		{
			return m_currentScore;
		}

		public int GetCoinBonus() { return GetProfit() * GetCoinBonusRate();}
		public int GetCoinBonusRate() { return COIN_POINT;}
		public int GetComboBonus() { return GetMaxCombo() * GetComboBonusRate();}
		public int GetComboBonusRate() { return MAX_COMBO_POINT;}
		public int GetPerfectBonus() { return GetPerfectCount() * GetPerfectBonusRate();}
		public int GetPerfectBonusRate() { return PERFECT_POINT;}
		/// <summary>
		/// Example: profit 63, peak combo 5 and 2 perfects give 630 + 250 + 154 = 1034.
		/// </summary>
		public int GetResultScore() { return GetCoinBonus() + GetComboBonus() + GetPerfectBonus();}
		/// <summary>
		/// Endless score: served customers plus the truncated 10% of the peak combo and of the
		/// perfects. Example: 12 served, peak combo 25 and 9 perfects give 12 + 2 + 0 = 14.
		/// </summary>
		public int GetExtraResultScore() { return GetCompleteCustomerCount() + GetExtraMaxComboBonus() + GetExtraPerfectBonus(); }
		public string GetResultScoreStr() { return GetResultScore().ToString();}

		/// <summary>
		/// Counts PERFECT, EXCELENT, GREAT and NONE, and any other evaluation changes no counter.
		/// The score is recomputed either way because the perfect count feeds it.
		/// </summary>
		public void AddEvaluation(CustomerVO.Evaluation evaluation)
		{
			switch (evaluation) {
				case CustomerVO.Evaluation.PERFECT:
					AddPerfect();
					break;
				case CustomerVO.Evaluation.EXCELENT:
					AddExelent();
					break;
				case CustomerVO.Evaluation.GREAT:
					AddGreat();
					break;
				case CustomerVO.Evaluation.NONE:
					AddNone();
					break;
			}
			CalcScore();
		}

		private void AddPerfect() { m_perfectCount++; }
		private void AddExelent() { m_exelentCount++; }
		private void AddGreat() { m_greatCount++; }
		private void AddGood() { m_goodCount ++;}
		private void AddNone() { m_noneCount++; }

		public int GetPerfectCount() { return m_perfectCount; }
		public int GetExtraPerfectBonus() { return (int)(GetPerfectCount() * EXTRA_PERFECT_POINT_RATE);}

		public int GetExelentCount() { return m_exelentCount; }
		public bool IsFantastic() { return GetStarNum() >= 3; }

		/// <summary>
		/// True only for exactly 2 stars, since 3 or more counts as fantastic instead.
		/// </summary>
		public bool IsGreat()
		{
			if (IsFantastic()) { return false; }
			return GetStarNum() >= 2;
		}

		public int GetGreatCount() { return m_greatCount; }
		public int GetGoodCount() { return m_goodCount; }
		public int GetNoneCount() { return m_noneCount; }

		public int GetMissCount() { return Mathf.Max(0, m_totalCustomerCount - m_completeCustomerCount); }
		/// <summary>
		/// Only a cleared play can set a new high score, and it must strictly beat the value
		/// captured by SetShopLevelProgress.
		/// </summary>
		public bool IsNewHighScore()
		{
			if (IsClear()) {
				return GetResultScore() > m_preHighScore;
			}
			return false;
		}

		public int GetPreHighScore() { return m_preHighScore; }
		public int GetPreStarNum() { return m_preStarNum; }

		public void SetRankingRank(int value) { m_rankingRank = value; }
		public int GetRankingRank() { return m_rankingRank; }
		/// <summary>
		/// A lower rank number is better, and having no previous rank counts as moving up.
		/// </summary>
		public bool IsRankingRankUp()
		{
			if (GetPreRankingRank() == RankingVO.NONE_RANKING) { return true; }
				
			return GetPreRankingRank() > GetRankingRank();
		}

		public void AddGainExp(int value) { m_gainExp += value; }
		public int GetGainExp() { return GetResultScore(); } //成長値＝スコア と決まったため変更

		public void SetMovieUrl(string value) { m_movieUrl = value; }
		/// <summary>
		/// Builds the movie URL from a fixed video prefix and the numeric id; SetVideoId does the
		/// same.
		/// </summary>
		public void SetMovieUrl(int value) { m_movieUrl = "https://everyplay.com/videos/" + value; }
		public string GetMovieUrl() { return m_movieUrl; }

		public void SetStartTime(int value) { m_startTime = value; }
		public int GetStartTime() { return m_startTime; }

		public void SetFinishTime(int value) { m_finishTime = value; }
		public int GetFinishTime() { return m_finishTime; }

		public void AddRepairCost(int value) { m_totalRepairCost += value; }
		public int GetTotalRepairCost() { return m_totalRepairCost; }

		/// <summary>
		/// combo_count takes the reported peak combo, and the collect-item counts are computed at
		/// this call from the customer records and the collect-item masters.
		/// </summary>
		public Results CreateCurrentResult()
		{
			return new Results
			{
				play_start			= GetStartTime(),
				shop_code			= GetShopCode(),
				level				= GetLevel(),
				score				= GetResultScore(),
				coin				= GetProfit(),
				customer_count		= GetCompleteCustomerCount(),
				perfect_count		= GetPerfectCount(),
				excellent_count		= GetExelentCount(),
				great_count			= GetGreatCount(),
				good_count			= GetGoodCount(),
				none_count			= GetNoneCount(),
				miss_count			= GetMissCount(),
				combo_count			= GetMaxCombo(),
				exp					= GetGainExp(),
				paid_repair_coin	= GetTotalRepairCost(),
				used_bonus			= GetUseBonusCount(),
				cleared				= IsClear(),
				disposed_count		= GetDisposedCount(),
				movie_url			= GetMovieUrl(),
				play_end			= GetFinishTime(),
				log_index			= GetFinishTime(),
				master_version		= GetMasterVersion(),
				event_code			= GetEventCode(),
				collect_item		= GetCollectItemDatas(),
				play_time			= GetPlayTime(),
			};
		}

		public ExtraResults CreateCurrentExtraResult()
		{
			return new ExtraResults
			{
				play_start			= GetStartTime(),
				shop_code			= GetShopCode(),
				level				= 1,
				score				= GetExtraResultScore(),
				customer_count		= GetCompleteCustomerCount(),
				perfect_count		= GetPerfectCount(),
				excellent_count		= GetExelentCount(),
				great_count			= GetGreatCount(),
				good_count			= GetGoodCount(),
				none_count			= GetNoneCount(),
				miss_count			= GetMissCount(),
				combo_count			= GetMaxCombo(),
				used_bonus			= GetUseBonusCount(),
				disposed_count		= GetDisposedCount(),
				movie_url			= GetMovieUrl(),
				play_end			= GetFinishTime(),
				log_index			= GetFinishTime(),
				master_version		= GetMasterVersion(),
				play_time			= GetPlayTime(),
			};
		}

		public CollaboResults CreateCurrentCollaboResult()
		{
			return new CollaboResults
			{
				play_start			= GetStartTime(),
				play_end			= GetFinishTime(),
				play_time			= GetPlayTime(),
				collabo_code		= GetCollaboCode(),
				shop_code			= GetShopCode(),
				level				= GetLevel(),
				score				= GetResultScore(),
				cleared				= IsClear(),
				coin				= GetProfit(),
				exp					= GetGainExp(),
				customer_count		= GetCompleteCustomerCount(),
				perfect_count		= GetPerfectCount(),
				excellent_count		= GetExelentCount(),
				great_count			= GetGreatCount(),
				none_count			= GetNoneCount(),
				miss_count			= GetMissCount(),
				combo_count			= GetMaxCombo(),
				disposed_count		= GetDisposedCount(),
			};
		}


		public int GetDisposedCount() { return m_disposedCount; }
		public void AddDisposedCount(int value) { m_disposedCount += value;}
		public void DisposedCoin(int value) { AddProfit(-value); }

		/// <summary>
		/// Compares this play's stars with the count the level progress reports now, so level
		/// progress must be set.
		/// </summary>
		public bool IsIncreasedStar()
		{
			return GetStarNum() > m_shopLevelProgress.GetClearStarNum();
		}

		public void SetIsLevelUp(bool value) { m_isLevelUp = value; }
		public bool IsLevelUp() { return m_isLevelUp; }
		public string GetMasterVersion() { return m_masterVersion; }
		
		/// <summary>
		/// The shop's total stars now minus the total captured by SetShopProgress.
		/// </summary>
		public int GetGainStar() { return  GetTotalStarCount() - m_preTotalStarNum; }
		public int GetTotalStarCount() { return (m_shopProgress == null) ? 0 : m_shopProgress.GetClearStarNum(); }
		public void SetVideoId(int value) { m_movieUrl = "https://everyplay.com/videos/"  + value; }


		public MovieData CreateMovieData()
		{
			return new MovieData
			{
				shop_code		= GetShopCode(),
				level			= GetLevel(),
				score			= GetResultScore(),
				play_end		= GetFinishTime(),
				movie_url		= GetMovieUrl(),
			};
		}

		public MovieData CreateExtraMovieData()
		{
			return new MovieData
			{
				shop_code		= GetShopCode(),
				level			= 1,
				score			= GetExtraResultScore(),
				play_end		= GetFinishTime(),
				movie_url		= GetMovieUrl(),
			};
		}

		public CollaboMovieData CreateCollaboMovieData()
		{
			return new CollaboMovieData
			{
				collabo_code	= GetCollaboCode(),
				level			= GetLevel(),
				score			= GetResultScore(),
				play_end		= GetFinishTime(),
				movie_url		= GetMovieUrl(),
			};
		}

		public int GetEventCode()
		{
			if (m_eventInSession == null) { return 0; }
			return m_eventInSession.GetCode();
		}

		/// <summary>
		/// An event code of 0 means no event, which is what GetEventCode returns when none is set.
		/// </summary>
		public bool IsEventInSession()
		{
			return (GetEventCode() != 0);
		}


		
		public void AddCustomerRecord(CustomerRecordVO value) { m_customerRecords.Add(value);}

		/// <summary>
		/// Missed customers are skipped, and each other customer adds one code, so the same person
		/// can appear more than once.
		/// </summary>
		public List<int> GetPersonCodes()
		{
			var personCodes = new List<int>();
			foreach (var customerRecord in m_customerRecords)
			{
				if (customerRecord.IsMiss()) { continue; }
				personCodes.Add(customerRecord.GetPersonCode());
			}
			return personCodes;
		}

		/// <summary>
		/// Counts entries, not distinct people. Example: codes [3, 5, 3] with filter [3] give 2.
		/// </summary>
		public int GetPersonCount(List<int> personCodes)
		{
			var retList = GetPersonCodes();
			var resultList = retList.FindAll(a => personCodes.Contains(a));
			return resultList.Count;
		}


		/// <summary>
		/// Each customer who was not missed adds the recipe code of every completed order, or -1
		/// for an order without a recipe.
		/// </summary>
		public List<int> GetRecipeCodes()
		{
			var recipeCodes = new List<int>();
			foreach (var customerRecord in m_customerRecords)
			{
				if (customerRecord.IsMiss()) { continue; }
				recipeCodes.AddRange(customerRecord.GetRecipeCodes());
			}
			return recipeCodes;
		}

		public int GetRecipeCount(List<int> recipeCodes)
		{
			var retList = GetRecipeCodes();
			var resultList = retList.FindAll(a => recipeCodes.Contains(a));
			return resultList.Count;
		}

		/// <summary>
		/// Item type 1 counts recipes, 2 counts persons and 3 returns the bonus-use count; any
		/// other type gives 0.
		/// </summary>
		private int GetItemCount(int itemType, List<int> codes)
		{
			switch (itemType)
			{
				case 1: return GetRecipeCount(codes);
				case 2: return GetPersonCount(codes);
				case 3: return GetUseBonusCount();
			}
			return 0;
		}

		public int GetItemCount(CollectItemMasterVO collectItemMaster)
		{
			if (collectItemMaster == null) { return 0; }
			return GetItemCount(collectItemMaster.GetItemType(), collectItemMaster.GetItemCodes());
		}

		/// <summary>
		/// A null master list gives an empty array; otherwise there is one entry per master, in
		/// list order.
		/// </summary>
		private CollectItemData[] GetCollectItemDatas()
		{
			var collectItemDatas = new List<CollectItemData>();
			if (m_collectItemMasters == null) { return collectItemDatas.ToArray(); }
			foreach (var collectItem in m_collectItemMasters)
			{
				var collectItemData = new CollectItemData
				{
					code	= collectItem.GetCode(),
					count	= GetItemCount(collectItem)
				};
				collectItemDatas.Add(collectItemData);
			}
			return collectItemDatas.ToArray();
		}

		public void SetPlayTime(float value) { m_playTime = value; }
		public float GetPlayTime() { return m_playTime; }

		public ShopLevelProgressVO GetShopLevelProgress() { return m_shopLevelProgress; }
	}
}

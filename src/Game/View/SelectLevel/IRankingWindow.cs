/*
 * Contract for a ranking window. Setters supply the event, shop, ranking parameters, Facebook
 * login flag, a refresh callback taking ShopLevelRankingParamVO, the rankings and the previous
 * rank, and Open takes a rank-up effect flag.
 */
using System;
using System.Collections.Generic;
using Game.VO;

namespace Game.View.SelectLevel
{
	/// <summary>
	/// ランキングウィンドウクラスのインターフェース
	/// </summary>
	public interface IRankingWindow
	{
		void SetRankingEvent(RankingEventVO value);
		void SetShopMaster(ShopMasterVO value);
		void SetShopLevelRankingParam(ShopLevelRankingParamVO value);
		void SetIsFacebookLogin(bool value);
		void SetUpdateRanking(Action<ShopLevelRankingParamVO> value);
		void SetRanking(List<RankingVO> rankings);
		void SetPreRank(int value);
		void ShowSnsButtons();
		void UpdateSnsGemIcon();
		void HideHomeButton();
		void HideBackButton();
		void Open(bool isRankupEffect);
		void LoginFaceBook();
	}
}

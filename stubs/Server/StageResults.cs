// Stand-in for the game's server: a stage played online (CookingProxy.SendResult; body "data" =
// MessagePack of CookingRecordVO.Results; response ResponseDataElements.ClearResponse).
// - The result is checked as the play logs are (Stages: a known, open shop; a level that exists and is
//   reached; no negative counts) and refused with Request_InvalidParamsError otherwise.
// - It is kept with the stage: play count, best score, earnings, stars (from the shop level master's
//   earnings_star1-3 and the score), combo and perfects; the level counts as cleared with a star.
// - The coins earned go to the user's account and the exp to the rank (rankup_masters): "exp" is the
//   server's rank after it. The client paid itself the coins and the rank-up bonuses when it played
//   (UserRankup), so "coin" and the exp bonuses of the answer are 0, as for the play logs.
// - clear_reward.free_gem: the shop level reward (shop_level_reward_masters) of a level cleared for the
//   first time; it is added to the user's free gems (the client adds it to its own count).
// - /api/stages/extra/cleared (CookingProxy.SendExtraResult; body "data" = MessagePack of
//   CookingRecordVO.ExtraResults): the endless stage's play, kept and checked as its play logs are.
// - /api/stages/movie_posted, /api/stages/extra/movie_posted (CookingProxy.SendMovieUrl, after a recorded play is
//   uploaded; body "data" = JSON of CookingRecordVO.MovieData): the movie is kept with the level (the extra stage's as
//   level 41) when its score is the level's best; the friend ranking and the ranking (Ranking.cs) show it.
// - /api/users/reviewed_present (the review window after a result, ReviewWindow -> UserProxy.RequestReview):
//   the review present, once (ReviewedPresent).
using System;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class StageResults
	{
		public static void Register(Router router)
		{
			router.Add("/api/stages/cleared", Access.User, Cleared);
			router.Add("/api/stages/extra/cleared", Access.User, ExtraCleared);
			router.Add("/api/users/reviewed_present", Access.User, ReviewedPresent);
			router.Add("/api/stages/movie_posted", Access.User, call => MoviePosted(call, false));
			router.Add("/api/stages/extra/movie_posted", Access.User, call => MoviePosted(call, true));
		}

		static object MoviePosted(Call call, bool extra)
		{
			CookingRecordVO.MovieData m = LitJson.JsonMapper.ToObject<CookingRecordVO.MovieData>(call.Str("data") ?? "{}");
			ShopRecord shop;
			LevelRecord level = null;
			if (call.User.Shops.TryGetValue(m.shop_code, out shop)) shop.Levels.TryGetValue(extra ? Stages.NORMAL_LEVELS + 1 : m.level, out level);
			return new ResponseDataElements.ShareMovie { stored = level != null && KeepMovie(level, m.score, m.movie_url) };
		}

		/// <summary>A posted movie is kept with its level when it shows the level's best score.</summary>
		internal static bool KeepMovie(LevelRecord level, int score, string url)
		{
			bool stored = score > 0 && score == level.Score && !string.IsNullOrEmpty(url);
			if (stored) level.MovieUrl = url;
			return stored;
		}

		/// <summary>The present of the first review: the gems of the review master the user has reached (a shop cleared to
		/// its level, or as many stages played), once.</summary>
		static object ReviewedPresent(Call call)
		{
			UserRecord u = call.User;
			if (!u.Reviewed)
				foreach (ReviewMasterVO.Data m in call.State.Masters.Get<ReviewMasterVO.Data>())
				{
					int reached = m.flag_type == (int)ReviewMasterVO.EFlagType.SHOP_CLEAR_LEVEL
						? u.Shop(m.shop_code).HighestCleared : u.Shops.Values.Sum(x => x.Levels.Values.Sum(l => l.PlayCount));
					if (reached < m.value) continue;
					u.FreeGem += m.gem;
					u.Reviewed = true;
					break;
				}
			return new UserInfoVO.ReviewPresent { one_or_more_times_reviewed = u.Reviewed, available = false };
		}

		/// <summary>A play of the endless (extra) stage, kept as its play logs are; the client reads nothing of the answer.</summary>
		static object ExtraCleared(Call call)
		{
			if (!Stages.RecordExtra(call.State, call.User, call.Packed<CookingRecordVO.ExtraResults>("data"), call.Now))
				throw new ApiException(ErrorCode.Request_InvalidParamsError);
			return Stages.ExpAnswer(call.State.GainExp(call.User, 0));
		}

		static object Cleared(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			CookingRecordVO.Results r = call.Packed<CookingRecordVO.Results>("data");
			int[] counts = { r.score, r.coin, r.exp, r.used_bonus, r.customer_count, r.perfect_count, r.combo_count, r.disposed_count, r.miss_count };
			if (Stages.Refusal(s, u, r.shop_code, r.level, counts) != null)
				throw new ApiException(ErrorCode.Request_InvalidParamsError);

			ShopRecord shop = u.Shops[r.shop_code];
			LevelRecord level = shop.Level(r.level);
			bool wasCleared = level.Cleared;
			int stars = Stages.RecordPlay(s, u, shop, level, r, call.Now, false);
			bool firstClear = !wasCleared && stars > 0;

			int rewardGem = 0;
			if (firstClear)
				foreach (ShopLevelRewardMasterVO.Data m in s.Masters.Get<ShopLevelRewardMasterVO.Data>())
					if (m.shop_code == r.shop_code && m.level == r.level) rewardGem += m.reward_free_gem;
			u.FreeGem += rewardGem;

			ResponseDataElements.Exp exp = s.GainExp(u, r.exp);
			exp.bonus_coin = 0;
			exp.bonus_gem = 0;
			exp.additional_bonus_gem = 0;
			return new ResponseDataElements.ClearResponse
			{
				coin = 0,
				exp = exp,
				event_code = r.event_code,
				collect_item = Events.TakeResult(s, u, r, call.Now),
				event_status = 1,
				clear_reward = new ResponseDataElements.ClearReward { free_gem = rewardGem },
			};
		}
	}
}

// Stand-in for the game's server: collaborations (collabo_masters, collabo_reward_masters), timed by the
// server clock and offered by region (country 1 all, 2 Japan = user country 1, 3 overseas: Advertisements.InRegion).
// - users/info's collabo_info (Users.cs): the collaboration held for the user; for the MD collaboration
//   also whether the user takes part (a stamp pressed), has unlocked its stage and may press a stamp today.
// - /api/collabos/press_stamp (MdCollaboProxy.PressStamp through the Java WebRequest; body collabo_code,
//   shop_uniq_id = the partner shop's beacon): one stamp a day (server UTC day) at a partner shop
//   (rules.txt collabo_stamp_shop), else Collabo_AlreadyStamped / Collabo_CannotStamp.
// - /api/collabos/unlock_stage (response MdCollaboUnlockStage): once a stamp is pressed, the stage opens
//   and the master's participation reward is paid, once; before that "unlocked" is false.
// - /api/collabos/stage_status (response MdCollaboStageStatus): each level's record, the stamps, and
//   whether a stamp came since the last status (stamp_updated).
// - /api/collabos/check_reward (CollaboProxy / MdCollaboProxy; response CollaboCollectReward or
//   MdCollaboCollectReward): the rewards reached and not handed out yet, each once: a use_type 1 row when
//   its level is cleared, a use_type 2 row when the stamps reach its level. Coins and free gems go to the
//   account (the client adds them to its own count); a ticket (reward_type 0) carries neither.
// - /api/collabos/cleared (CookingProxy.SendCollaboResult; body "data" = MessagePack of
//   CookingRecordVO.CollaboResults; response CollaboResultResponse): checked as a stage result (Stages)
//   and, for the MD collaboration, only on a level its stamps opened; kept with the stage, exp to the rank.
//   collabo_status 0 when the collaboration is not held (any more).
// - /api/collabos/movie_posted (body "data" = JSON of CookingRecordVO.CollaboMovieData): the movie of
//   the level's best score is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Collabos
	{
		public static void Register(Router router)
		{
			router.Add("/api/collabos/press_stamp", Access.User, PressStamp);
			router.Add("/api/collabos/unlock_stage", Access.User, UnlockStage);
			router.Add("/api/collabos/stage_status", Access.User, StageStatus);
			router.Add("/api/collabos/check_reward", Access.User, CheckReward);
			router.Add("/api/collabos/cleared", Access.User, Cleared);
			router.Add("/api/collabos/movie_posted", Access.User, MoviePosted);
		}

		/// <summary>The collaboration held for the user now, or null.</summary>
		public static CollaboMasterVO.Data? Held(ServerState s, UserRecord u, long now)
		{
			foreach (CollaboMasterVO.Data c in s.Masters.Get<CollaboMasterVO.Data>())
				if (c.available != 0 && c.start_utime <= now && now < c.end_utime && Advertisements.InRegion(c.country, u)) return c;
			return null;
		}

		public static UserInfoVO.CollaboInfo InfoOf(ServerState s, UserRecord u, long now)
		{
			UserInfoVO.CollaboInfo info = new UserInfoVO.CollaboInfo();
			CollaboMasterVO.Data? c = Held(s, u, now);
			if (c == null) return info;
			CollaboRecord r = u.Collabo(c.Value.code);
			info.available = new UserInfoVO.Available { collabo_code = c.Value.code, participating_in = r.Stamps > 0, unlocked = r.Unlocked, stampable = IsMd(c.Value) && r.LastStampDay != Day(now) };
			return info;
		}

		static bool IsMd(CollaboMasterVO.Data c)
		{
			return new CollaboMasterVO(c).GetCollaboType() == CollaboMasterVO.CollaboType.MdCollabo;
		}

		static int Day(long now)
		{
			return int.Parse(DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime.ToString("yyyyMMdd"));
		}

		/// <summary>The collaboration the call names, when it is the one held for the user (and of the MD type when asked).</summary>
		static CollaboMasterVO.Data Named(Call call, int code, bool md)
		{
			CollaboMasterVO.Data? c = Held(call.State, call.User, call.Now);
			if (c == null || c.Value.code != code || (md && !IsMd(c.Value))) throw new ApiException(ErrorCode.Collabo_CollaboUnavailable);
			return c.Value;
		}

		static object PressStamp(Call call)
		{
			CollaboMasterVO.Data c = Named(call, call.NeedInt("collabo_code"), true);
			if (!call.State.Rules.All("collabo_stamp_shop").Contains(call.Str("shop_uniq_id") ?? "")) throw new ApiException(ErrorCode.Collabo_CannotStamp);
			CollaboRecord r = call.User.Collabo(c.code);
			if (r.LastStampDay == Day(call.Now)) throw new ApiException(ErrorCode.Collabo_AlreadyStamped);
			r.LastStampDay = Day(call.Now);
			r.Stamps++;
			return StatusOf(call.State, call.User, c, r, false);
		}

		static object UnlockStage(Call call)
		{
			CollaboMasterVO.Data c = Named(call, call.NeedInt("collabo_code"), true);
			CollaboRecord r = call.User.Collabo(c.code);
			MdCollaboUnlockStageCollabo answer = new MdCollaboUnlockStageCollabo { unlocked = r.Stamps > 0 };
			if (answer.unlocked && !r.Unlocked)
			{
				r.Unlocked = true;
				call.User.Coin += c.participation_reward_coin;
				call.User.FreeGem += c.participation_reward_gem;
				answer.rewards = new MdCollaboUnlockStageRewards { coin = c.participation_reward_coin, free_gem = c.participation_reward_gem };
			}
			return new MdCollaboUnlockStage { collabo = answer };
		}

		static object StageStatus(Call call)
		{
			CollaboMasterVO.Data c = Named(call, call.NeedInt("collabo_code"), true);
			return StatusOf(call.State, call.User, c, call.User.Collabo(c.code), true);
		}

		/// <summary>The stage status; when seen, a stamp pressed since the last status is reported (once).</summary>
		static MdCollaboStageStatus StatusOf(ServerState s, UserRecord u, CollaboMasterVO.Data c, CollaboRecord r, bool seen)
		{
			ShopRecord shop = u.Shop(c.shop_code);
			MdCollaboStageStatus status = new MdCollaboStageStatus { unlocked = r.Unlocked, stamp_count = r.Stamps, stamp_updated = r.Stamps > r.StampsSeen };
			status.levels = s.Masters.ShopLevels.Where(l => l.shop_code == c.shop_code).OrderBy(l => l.level).Select(l =>
			{
				LevelRecord level = shop.Level(l.level);
				return new MdCollaboStageStatusLevel { level = l.level, score = level.Score, max_earnings = level.MaxEarnings, earnings_stars = level.Stars, stamped = l.level <= r.Stamps };
			}).ToArray();
			if (seen) r.StampsSeen = r.Stamps;
			return status;
		}

		static object CheckReward(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			CollaboMasterVO.Data c = Named(call, call.NeedInt("collabo_code"), false);
			CollaboRecord r = u.Collabo(c.code);
			ShopRecord shop = u.Shop(c.shop_code);
			List<CollaboRewardMasterVO.Data> reached = new List<CollaboRewardMasterVO.Data>();
			foreach (CollaboRewardMasterVO.Data m in s.Masters.Get<CollaboRewardMasterVO.Data>().Where(m => m.collabo_code == c.code).OrderBy(m => m.use_type).ThenBy(m => m.level).ThenBy(m => m.reward_index))
			{
				CollaboRewardMasterVO master = new CollaboRewardMasterVO(m);
				bool reach = master.GetUseType() == CollaboRewardMasterVO.UseType.Stage ? shop.Level(m.level).Cleared : r.Stamps >= m.level;
				if (!reach || !r.Rewarded.Add(m.code)) continue;
				if (master.IsRewardTypeCoin()) u.Coin += m.reward_quantity;
				if (master.IsRewardTypeGem()) u.FreeGem += m.reward_quantity;
				reached.Add(m);
			}
			Func<CollaboRewardMasterVO.Data, int> coin = m => new CollaboRewardMasterVO(m).IsRewardTypeCoin() ? m.reward_quantity : 0;
			Func<CollaboRewardMasterVO.Data, int> gem = m => new CollaboRewardMasterVO(m).IsRewardTypeGem() ? m.reward_quantity : 0;
			if (IsMd(c))
				return new MdCollaboCollectReward { collect_rewards = reached.Select(m => new MdCollaboReward { code = m.code, coin = coin(m), free_gem = gem(m) }).ToArray() };
			return new ResponseDataElements.CollaboCollectReward { collect_rewards = reached.Select(m => new CollaboRewardVO.Data { code = m.code, coin = coin(m), free_gem = gem(m) }).ToArray() };
		}

		static object Cleared(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			CookingRecordVO.CollaboResults p = call.Packed<CookingRecordVO.CollaboResults>("data");
			CollaboMasterVO.Data? c = Held(s, u, call.Now);
			ResponseDataElements.CollaboResultResponse answer = new ResponseDataElements.CollaboResultResponse { collabo_code = p.collabo_code };
			if (c == null || c.Value.code != p.collabo_code || c.Value.shop_code != p.shop_code) return answer;
			int[] counts = { p.score, p.coin, p.exp, p.customer_count, p.perfect_count, p.combo_count, p.disposed_count, p.miss_count };
			if (Stages.Refusal(s, u, p.shop_code, p.level, counts) != null || (IsMd(c.Value) && p.level > u.Collabo(c.Value.code).Stamps))
				throw new ApiException(ErrorCode.Request_InvalidParamsError);
			ShopRecord shop = u.Shops[p.shop_code];
			CookingRecordVO.Results r = new CookingRecordVO.Results { shop_code = p.shop_code, level = p.level, score = p.score, cleared = p.cleared, coin = p.coin, combo_count = p.combo_count, perfect_count = p.perfect_count };
			Stages.RecordPlay(s, u, shop, shop.Level(p.level), r, call.Now, false);
			answer.exp = Stages.ExpAnswer(s.GainExp(u, p.exp));
			answer.collabo_status = 1;
			return answer;
		}

		static object MoviePosted(Call call)
		{
			CookingRecordVO.CollaboMovieData m = LitJson.JsonMapper.ToObject<CookingRecordVO.CollaboMovieData>(call.Str("data") ?? "{}");
			CollaboMasterVO.Data c = Named(call, m.collabo_code, false);
			LevelRecord level = call.User.Shop(c.shop_code).Level(m.level);
			return new ResponseDataElements.ShareMovie { stored = StageResults.KeepMovie(level, m.score, m.movie_url) };
		}
	}

	/// <summary>A user's part in one collaboration: stamps pressed (and seen in a stage status), the day of the last, the stage unlocked, rewards handed out.</summary>
	public sealed class CollaboRecord
	{
		public int Stamps;
		public int StampsSeen;
		public int LastStampDay;
		public bool Unlocked;
		public HashSet<int> Rewarded = new HashSet<int>();
	}
}

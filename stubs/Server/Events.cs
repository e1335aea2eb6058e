// Stand-in for the game's server: ranking events, timed by the event masters (event_masters: start,
// end, announcement, reward receipt and past-ranking limits) against the server clock.
// - users/info's event_info (Users.cs): the event being held, the one whose results are announced,
//   the one whose past ranking may still be shown.
// - /api/events/check_reward (RankingEventProxy.RequestCheckReward, GotoHome; response
//   RankingEventRewardVO.Response): once an event the user took part in is over and its results are
//   announced, the user's places and the participation reward (the event master's coin and gems), once;
//   event_code 0 when there is nothing to receive. The client adds the participation reward itself, so
//   the server adds it to the account when it hands it out. Each place also gets the rewards of the
//   event's ranking master whose range (upper_rank-lower_rank) holds it (ranking_reward_masters): coin
//   and free gems as present mails (rules "ranking_reward"; the client adds none of them), medals given.
// - /api/events/ranking_info (RankingEventProxy.LoadRankingEventInfo, the event top; body event_code;
//   response RankingEventVO.Ranking): for each ranking category (Ranking.cs), the event's ranking masters
//   of that category (group_type) and of the user's group in it (group_code; 0: all) as ranges with the
//   scores at their bounds, and the user's place and score; refused (Event_EventUnavailable) when the
//   event is not being held (and so is collect_info).
// - /api/events/collect_info (body event_code; response RankingEventMissionVO.Response): the count of
//   each of the event's collect items (missions) the user has collected.
// - A stage of the event's shop played while it is held (StageResults: event_code) counts: the best
//   score is the event score, and the collected items add up; a collect reward (collect_reward_masters)
//   reached by the count is paid once and its code returned with the item.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Events
	{
		public static void Register(Router router)
		{
			router.Add("/api/events/check_reward", Access.User, CheckReward);
			router.Add("/api/events/ranking_info", Access.User, RankingInfo);
			router.Add("/api/events/collect_info", Access.User, CollectInfo);
		}

		static IEnumerable<RankingEventMasterVO.Data> Available(ServerState s)
		{
			return s.Masters.Get<RankingEventMasterVO.Data>().Where(e => e.available != 0);
		}

		public static UserInfoVO.EventInfo InfoOf(ServerState s, UserRecord u, long now)
		{
			UserInfoVO.EventInfo info = new UserInfoVO.EventInfo();
			foreach (RankingEventMasterVO.Data e in Available(s).OrderBy(e => e.start_utime))
			{
				if (e.start_utime <= now && now < e.end_utime) info.available = e.code;
				if (e.announcement_start_utime <= now && now < Math.Max(e.ranking_reward_receipt_utime_limit, e.collect_reward_receipt_utime_limit)) info.announcement = e.code;
				if (e.end_utime <= now && now < e.past_ranking_display_utime_limit) info.displayable_past_ranking = e.code;
			}
			return info;
		}

		/// <summary>The event's ranking masters of a category (group_type) for the user's group in it (group_code, 0: every group).</summary>
		static IEnumerable<RankingMasterVO.Data> Masters(ServerState s, int eventCode, UserRecord u, RankingVO.CATEGORY category)
		{
			int group = category == RankingVO.CATEGORY.COUNTRY ? u.Country : category == RankingVO.CATEGORY.CONSTELLATION ? u.Constellation
				: category == RankingVO.CATEGORY.FAVORITE_ANIMAL ? u.FavoriteAnimal : category == RankingVO.CATEGORY.FAVORITE_FOOD ? u.FavoriteFood : 0;
			return s.Masters.Get<RankingMasterVO.Data>().Where(m => m.event_code == eventCode && m.group_type == (int)category && (m.group_code == 0 || m.group_code == group))
				.OrderBy(m => m.upper_rank);
		}

		static IEnumerable<int> RewardCodes(RankingMasterVO.Data m)
		{
			return (m.ranking_reward_codes ?? string.Empty).Split(',').Where(x => x.Trim().Length > 0).Select(x => int.Parse(x.Trim()));
		}

		/// <summary>The user's place in an event's ranking of a category (0 without a score).</summary>
		public static int Place(ServerState s, UserRecord u, int eventCode, RankingVO.CATEGORY category)
		{
			Tuple<UserRecord, long, int> mine = Ranking.Order(s, u, 0, RankingParamVO.ShopLevelType.Normal, eventCode, category).FirstOrDefault(x => x.Item1 == u);
			return mine == null ? 0 : mine.Item3;
		}

		/// <summary>Pays a reward (1 coin, 2 free gems, 6 a medal, by reward_code).</summary>
		static void Pay(UserRecord u, RankingRewardMasterVO.Data r, long now)
		{
			if (r.reward_type == 1) u.Coin += r.reward_quantity;
			if (r.reward_type == 2) u.FreeGem += r.reward_quantity;
			if (r.reward_type == 6) Achievements.Give(u, 3, r.reward_code, now);
		}

		static RankingEventMasterVO.Data Held(Call call)
		{
			int code = call.NeedInt("event_code");
			foreach (RankingEventMasterVO.Data e in Available(call.State))
				if (e.code == code && e.start_utime <= call.Now && call.Now < e.end_utime) return e;
			throw new ApiException(ErrorCode.Event_EventUnavailable);
		}

		static object RankingInfo(Call call)
		{
			ServerState s = call.State;
			RankingEventMasterVO.Data e = Held(call);
			List<RankingEventTypeRankingVO.Data> infos = new List<RankingEventTypeRankingVO.Data>();
			foreach (RankingVO.CATEGORY category in Ranking.CATEGORIES)
			{
				List<Tuple<UserRecord, long, int>> order = Ranking.Order(s, call.User, 0, RankingParamVO.ShopLevelType.Normal, e.code, category);
				Func<int, long> scoreAt = place => order.Where(x => x.Item3 <= place).Select(x => x.Item2).DefaultIfEmpty(0).Min();
				long score;
				call.User.EventScores.TryGetValue(e.code, out score);
				infos.Add(new RankingEventTypeRankingVO.Data
				{
					ranking_type = category,
					self_rank = Place(s, call.User, e.code, category),
					self_score = (int)Math.Min(score, int.MaxValue),
					ranges = Masters(s, e.code, call.User, category).Select(m => new RankingEventTypeRankingRangeVO.Data
					{
						upper_rank = m.upper_rank, lower_rank = m.lower_rank, ranking_code = m.code, grade_color = m.grade_color,
						upper_score = (int)Math.Min(scoreAt(m.upper_rank), int.MaxValue), lower_score = (int)Math.Min(scoreAt(m.lower_rank), int.MaxValue),
					}).ToArray(),
				});
			}
			return new RankingEventVO.Ranking { ranking_infos = infos.ToArray() };
		}

		static object CollectInfo(Call call)
		{
			RankingEventMasterVO.Data e = Held(call);
			Dictionary<int, int> items;
			call.User.EventItems.TryGetValue(e.code, out items);
			return new RankingEventMissionVO.Response
			{
				collect_items = call.State.Masters.Get<CollectItemMasterVO.Data>().Where(c => c.event_code == e.code)
					.Select(c => new RankingEventMissionVO.ResponseData { code = c.code, count = items != null && items.ContainsKey(c.code) ? items[c.code] : 0 }).ToArray(),
			};
		}

		/// <summary>Takes in a stage result of an event being held in its shop: the best score and the items collected,
		/// paying the collect rewards reached; the items with their new reward codes.</summary>
		public static ResponseDataElements.CollectItem[] TakeResult(ServerState s, UserRecord u, CookingRecordVO.Results r, long now)
		{
			List<ResponseDataElements.CollectItem> answer = new List<ResponseDataElements.CollectItem>();
			RankingEventMasterVO.Data e = Available(s).FirstOrDefault(x => x.code == r.event_code && x.shop_code == r.shop_code && x.start_utime <= now && now < x.end_utime);
			if (r.event_code == 0 || e.code != r.event_code) return answer.ToArray();
			long best;
			u.EventScores[e.code] = u.EventScores.TryGetValue(e.code, out best) ? Math.Max(best, r.score) : r.score;
			if (!u.EventItems.ContainsKey(e.code)) u.EventItems[e.code] = new Dictionary<int, int>();
			Dictionary<int, int> items = u.EventItems[e.code];
			foreach (CookingRecordVO.CollectItemData c in r.collect_item ?? new CookingRecordVO.CollectItemData[0])
			{
				if (c.count <= 0 || !s.Masters.Get<CollectItemMasterVO.Data>().Any(m => m.code == c.code && m.event_code == e.code)) continue;
				int before = items.ContainsKey(c.code) ? items[c.code] : 0;
				items[c.code] = before + c.count;
				List<int> codes = new List<int>();
				foreach (CollectRewardMasterVO.Data m in s.Masters.Get<CollectRewardMasterVO.Data>().Where(m => m.event_code == e.code && m.collect_item_code == c.code && before < m.collect_item_count && m.collect_item_count <= items[c.code]))
				{
					Pay(u, new RankingRewardMasterVO.Data { reward_type = m.reward_type, reward_code = m.reward_code, reward_quantity = m.reward_quantity }, now);
					codes.Add(m.code);
				}
				answer.Add(new ResponseDataElements.CollectItem { code = c.code, count = items[c.code], reward_codes = codes.ToArray() });
			}
			return answer.ToArray();
		}

		static object CheckReward(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			RankingEventRewardVO.Response response = new RankingEventRewardVO.Response();
			foreach (RankingEventMasterVO.Data e in Available(s).OrderBy(e => e.end_utime))
			{
				long score;
				if (!u.EventScores.TryGetValue(e.code, out score) || u.EventsRewarded.Contains(e.code)) continue;
				if (call.Now < e.announcement_start_utime || call.Now >= Math.Max(e.ranking_reward_receipt_utime_limit, e.collect_reward_receipt_utime_limit)) continue;
				u.EventsRewarded.Add(e.code);
				List<RankingEventResultVO.Data> results = new List<RankingEventResultVO.Data>();
				foreach (RankingVO.CATEGORY category in Ranking.CATEGORIES)
				{
					int place = Place(s, u, e.code, category);
					int[] codes = Masters(s, e.code, u, category).Where(m => m.upper_rank <= place && place <= m.lower_rank).SelectMany(RewardCodes).ToArray();
					foreach (RankingRewardMasterVO.Data r in codes.Select(code => s.Masters.Get<RankingRewardMasterVO.Data>().FirstOrDefault(r => r.code == code)))
						if (r.reward_type == 1 || r.reward_type == 2) Mails.SendRule(s, u, "ranking_reward", call.Now, r.reward_type == 1 ? "coin" : "free_gem", r.reward_quantity, place);
						else Pay(u, r, call.Now);
					results.Add(new RankingEventResultVO.Data { ranking_type = (int)category, type_code = 0, rank = place, reward_codes = codes });
				}
				u.Coin += e.participation_reward_coin;
				u.FreeGem += e.participation_reward_gem;
				response.ranking_event = new RankingEventRewardVO.Data
				{
					event_code = e.code,
					score = (int)Math.Min(score, int.MaxValue),
					results = results.ToArray(),
					participation_rewards = new RankingEventRewardVO.ParticipationRewards { coin = e.participation_reward_coin, free_gem = e.participation_reward_gem },
				};
				return response;
			}
			response.ranking_event = new RankingEventRewardVO.Data { results = new RankingEventResultVO.Data[0] };
			return response;
		}
	}
}

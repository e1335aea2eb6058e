// Stand-in for the game's server: ranking events, timed by the event masters (event_masters: start,
// end, announcement, reward receipt and past-ranking limits) against the server clock.
// - users/info's event_info (Users.cs): the event being held, the one whose results are announced,
//   the one whose past ranking may still be shown.
// - /api/events/check_reward (RankingEventProxy.RequestCheckReward, GotoHome; response
//   RankingEventRewardVO.Response): once an event the user took part in is over and its results are
//   announced, the user's places and the participation reward (the event master's coin and gems), once;
//   event_code 0 when there is nothing to receive. The client adds the participation reward itself, so
//   the server adds it to the account when it hands it out.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.VO;

namespace Server
{
	static class Events
	{
		public static void Register(Router router)
		{
			router.Add("/api/events/check_reward", Access.User, CheckReward);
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
				foreach (RankingVO.CATEGORY category in new[] { RankingVO.CATEGORY.WORLD, RankingVO.CATEGORY.COUNTRY })
				{
					int place = 1 + s.Users.Values.Count(o => o != u && Ranking.SameGroup(u, o, category) && o.EventScores.TryGetValue(e.code, out long other) && other > score);
					results.Add(new RankingEventResultVO.Data { ranking_type = (int)category, type_code = 0, rank = place, reward_codes = new int[0] });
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

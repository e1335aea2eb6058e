// Stand-in for the game's server: friend rankings, computed from the friends' shop records. The client
// sends its Facebook friends as "friends" (comma-separated Facebook ids); a friend counts when a user
// with that Facebook id plays here and has a score; the caller itself is never listed (the client adds
// its own entry from local progress, or from "self" for events).
// - /api/ranking/friends/level (RankingProxy.RequestShopLevelFriendRanking, level select -> friend
//   ranking window; body shop_code, level; response ResponseFBRanking): each friend's record of that
//   level: best score, earnings, combo, perfects, movie, when the score was made.
// - /api/ranking/friends/extra_level (body shop_code, level): the shop's extra (endless) stage record.
// - /api/ranking/friends/event_level and /event (body event_code; response ResponseEventFBRanking):
//   the friends' best scores in that ranking event and the caller's own as "self".
// - /api/ranking/friends/shop, /all, /extra_all (RankingProxy.RequestRanking, the ranking window's
//   friend tab; body shop_code or none): the sum of the best normal-level scores of that shop (or of
//   all shops), or the extra stage's best (summed over all shops for extra_all).
// Friends are listed best first.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class FriendRanking
	{
		public static void Register(Router router)
		{
			router.Add("/api/ranking/friends/level", Access.User, call => Levels(call, false));
			router.Add("/api/ranking/friends/extra_level", Access.User, call => Levels(call, true));
			router.Add("/api/ranking/friends/event_level", Access.User, Event);
			router.Add("/api/ranking/friends/event", Access.User, Event);
			router.Add("/api/ranking/friends/shop", Access.User, call => Totals(call, call.NeedInt("shop_code"), false));
			router.Add("/api/ranking/friends/all", Access.User, call => Totals(call, 0, false));
			router.Add("/api/ranking/friends/extra_all", Access.User, call => Totals(call, 0, true));
		}

		/// <summary>The users behind the Facebook ids the client sent (each once, never the caller).</summary>
		static List<UserRecord> Friends(Call call)
		{
			HashSet<string> ids = new HashSet<string>(call.Str("friends", string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0));
			return call.State.Users.Values.Where(u => u != call.User && u.FacebookId.Length > 0 && ids.Contains(u.FacebookId)).ToList();
		}

		static ResponseDataElements.FBRanking Entry(UserRecord u, long score)
		{
			return new ResponseDataElements.FBRanking
			{
				facebook_id = u.FacebookId,
				score = (int)Math.Min(score, int.MaxValue),
				country = u.Country,
				movie_url = string.Empty,
				name = u.Name,
				medals = u.ShownMedals,
			};
		}

		static object Levels(Call call, bool extra)
		{
			int shopCode = call.NeedInt("shop_code");
			int level = extra ? Stages.NORMAL_LEVELS + 1 : call.NeedInt("level");
			if (!extra && (level < 1 || level > Stages.NORMAL_LEVELS)) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			List<ResponseDataElements.FBRanking> list = new List<ResponseDataElements.FBRanking>();
			foreach (UserRecord f in Friends(call))
			{
				ShopRecord shop;
				LevelRecord l;
				if (!f.Shops.TryGetValue(shopCode, out shop) || !shop.Levels.TryGetValue(level, out l) || l.Score <= 0) continue;
				ResponseDataElements.FBRanking e = Entry(f, l.Score);
				e.movie_url = l.MovieUrl;
				e.score_updated = l.ScoreUpdatedAt;
				e.coin = l.MaxEarnings;
				e.combo_count = l.Combo;
				e.perfect_count = l.Perfect;
				list.Add(e);
			}
			return new ResponseDataElements.ResponseFBRanking { friends = list.OrderByDescending(e => e.score).ToArray() };
		}

		static object Totals(Call call, int shopCode, bool extra)
		{
			RankingParamVO.ShopLevelType type = extra ? RankingParamVO.ShopLevelType.Extra : RankingParamVO.ShopLevelType.Normal;
			List<ResponseDataElements.FBRanking> list = new List<ResponseDataElements.FBRanking>();
			foreach (UserRecord f in Friends(call))
			{
				long score = shopCode != 0 ? Ranking.ScoreOf(f, shopCode, type) : f.Shops.Keys.Sum(c => Ranking.ScoreOf(f, c, type));
				if (score > 0) list.Add(Entry(f, score));
			}
			return new ResponseDataElements.ResponseFBRanking { friends = list.OrderByDescending(e => e.score).ToArray() };
		}

		static object Event(Call call)
		{
			int eventCode = call.NeedInt("event_code");
			List<ResponseDataElements.FBRanking> list = new List<ResponseDataElements.FBRanking>();
			long score;
			foreach (UserRecord f in Friends(call))
				if (f.EventScores.TryGetValue(eventCode, out score) && score > 0) list.Add(Entry(f, score));
			call.User.EventScores.TryGetValue(eventCode, out score);
			ResponseDataElements.ResponseEventFBRanking r = new ResponseDataElements.ResponseEventFBRanking();
			r.friends = list.OrderByDescending(e => e.score).ToArray();
			r.self = new ResponseDataElements.ResponseEventFBRankingSelf { score = (int)Math.Min(score, int.MaxValue), movie_url = string.Empty, medals = new MedalVO.Selected[0] };
			return r;
		}
	}
}

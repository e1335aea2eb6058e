// Stand-in for the game's server: advertisements offered on the home screen.
// - /api/advertisements/check (UserProxy.CheckAdvertisement, GotoHome): the first advertisement master
//   whose conditions the user meets (region: 1 all, 2 Japan, 3 overseas; rank, login days, a cleared
//   shop level) and whose disable_interval (seconds) since it was last offered has passed; code 0 when
//   none. Its free_gem is what watching a reward video would pay now.
// - /api/advertisements/responded (body advertisement_code): pays that reward once per offer, up to
//   advertisement_daily_limit a day; the n-th of the day pays the n-th of reward_free_gem_list (its
//   last entry after that, or advertisement_free_gem of Data/rules.txt without a list).
// The two answers are UserProxy's private AdCheck and AdResponded; the same field names are written here.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Advertisements
	{
		/// <summary>UserProxy.AdCheck (private there): the same fields, the same MessagePack map.</summary>
		struct AdCheck
		{
			public int advertisement_code;
			public int free_gem;
		}

		/// <summary>UserProxy.AdResponded (private there).</summary>
		struct AdResponded
		{
			public bool received;
			public int free_gem;
		}

		public static void Register(Router router)
		{
			router.Add("/api/advertisements/check", Access.User, Check);
			router.Add("/api/advertisements/responded", Access.User, Responded);
		}

		/// <summary>Whether a master's "country", a region (BannerMasterVO.Country: all, Japan, overseas), takes in the user; Japan is country 1 of country_masters.csv.</summary>
		public static bool InRegion(int region, UserRecord u)
		{
			bool japan = u.Country == 1;
			return region == (int)BannerMasterVO.Country.Japan ? japan : region != (int)BannerMasterVO.Country.OverSeas || !japan;
		}

		static bool Meets(UserRecord u, AdvertisementMasterVO.Data a)
		{
			if (!InRegion(a.country, u)) return false;
			if (u.Rank < a.user_rank) return false;
			if (u.LoginDates.Count < a.total_login_count) return false;
			if (a.shop_code != 0)
			{
				ShopRecord shop;
				if (!u.Shops.TryGetValue(a.shop_code, out shop) || shop.HighestCleared < a.shop_level) return false;
			}
			return true;
		}

		static int Reward(ServerState s, AdvertisementMasterVO.Data a, int viewsToday)
		{
			List<int> list = new List<int>();
			foreach (string part in (a.reward_free_gem_list ?? string.Empty).Split(','))
			{
				int gem;
				if (int.TryParse(part.Trim(), out gem)) list.Add(gem);
			}
			if (list.Count == 0) return s.Rules.Int("advertisement_free_gem", 0);
			return list[Math.Min(viewsToday, list.Count - 1)];
		}

		static int ViewsToday(UserRecord u, long now)
		{
			return u.AdvertisementDate == LoginBonus.DayOf(now) ? u.AdvertisementsRewardedToday : 0;
		}

		static object Check(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			AdCheck check = new AdCheck();
			if (ViewsToday(u, call.Now) >= s.Rules.Int("advertisement_daily_limit", 0)) return check;
			foreach (AdvertisementMasterVO.Data a in s.Masters.Advertisements.OrderBy(a => a.code))
			{
				long last;
				if (!Meets(u, a)) continue;
				if (u.AdvertisementOffered.TryGetValue(a.code, out last) && call.Now - last < a.disable_interval) continue;
				u.AdvertisementOffered[a.code] = call.Now;
				u.AdvertisementCode = a.code;
				check.advertisement_code = a.code;
				check.free_gem = Reward(s, a, ViewsToday(u, call.Now));
				break;
			}
			return check;
		}

		static object Responded(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int code = call.NeedInt("advertisement_code");
			AdResponded answer = new AdResponded();
			AdvertisementMasterVO.Data? master = s.Masters.Advertisements.Where(a => a.code == code).Cast<AdvertisementMasterVO.Data?>().FirstOrDefault();
			if (master == null) throw new ApiException(ErrorCode.Play_InvalidParamsError);
			int views = ViewsToday(u, call.Now);
			// Only the offer made by the last check pays, once, and within the day's limit.
			if (u.AdvertisementCode != code || views >= s.Rules.Int("advertisement_daily_limit", 0)) return answer;
			int gem = Reward(s, master.Value, views);
			u.AdvertisementCode = 0;
			u.AdvertisementDate = LoginBonus.DayOf(call.Now);
			u.AdvertisementsRewardedToday = views + 1;
			u.FreeGem += gem;
			answer.received = gem > 0;
			answer.free_gem = gem;
			return answer;
		}
	}
}

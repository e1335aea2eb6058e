// Stand-in for the game's server: the daily fortune (/api/users/fortune, UserProxy.LoadFortune through
// HomeProxy.LoadFortune; response FortuneVO.Data). No code of the client calls HomeProxy.LoadFortune and
// the home menu's fortune buttons open the bingo (HomeMenu.OnSetListeners), so nothing reaches it from the home; the
// answer is there for the loader the code has. A user's fortune holds for the server day (UTC): the
// same day gives the same answer, drawn from the user id and the day. fortune_rank is 1..fortune_ranks
// (FortuneResult fills that many rank icons, Fortune_Icon_NN); love, money and health are
// 0..fortune_rate_max (two per icon, one a half icon); the lucky food is one of food_masters.
using System;
using Game.VO;

namespace Server
{
	static class Fortune
	{
		public static void Register(Router router)
		{
			router.Add("/api/users/fortune", Access.User, Today);
		}

		static object Today(Call call)
		{
			ServerState s = call.State;
			int day = int.Parse(DateTimeOffset.FromUnixTimeSeconds(call.Now).UtcDateTime.ToString("yyyyMMdd"));
			Random draw = new Random(call.User.Id * 31 + day);
			int rateMax = s.Rules.Int("fortune_rate_max", 10);
			FortuneVO.Data data = new FortuneVO.Data();
			data.date = day.ToString();
			data.fortune_rank = 1 + draw.Next(Math.Max(1, s.Rules.Int("fortune_ranks", 5)));
			data.love_fortune = draw.Next(rateMax + 1);
			data.money_fortune = draw.Next(rateMax + 1);
			data.health_fortune = draw.Next(rateMax + 1);
			FoodMasterVO.Data[] foods = s.Masters.Get<FoodMasterVO.Data>();
			FoodMasterVO.Data food = foods.Length == 0 ? new FoodMasterVO.Data() : foods[draw.Next(foods.Length)];
			data.lucky_food_name = food.name ?? string.Empty;
			data.lucky_food_image = food.image_url ?? string.Empty;
			return data;
		}
	}
}

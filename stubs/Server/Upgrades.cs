// Stand-in for the game's server: the upgrades area (a shop's foodstuffs, cookware and interiors; each
// upgrade_masters article is kept per user as its grade and when that grade is done).
// - /api/stages/upgrade (UserProxy.RequestUpgrade, the upgrade scene's upgrade window; body
//   article_code, grade; response Upgrade): the next grade of an article of an open shop, when no
//   upgrade of it is running and the shop's cleared levels reach the article's grade-0 require_clear_level
//   (when the client shows the item); price_coin and price_gem are paid (free gems first), gain_exp is
//   added with its rank-ups. An interior is built for req_time seconds by the
//   server's clock (remain_time); a foodstuff or cookware is done at once, as the client applies it.
// - /api/stages/upgrade_immediately (UserProxy.RequestNoTimeUpgrade; body article_code; response
//   UpgradeImmediately): finishes a running upgrade now for the grade's no_time_upgrade_gem.
// - /api/stages/upgrade_status (UserProxy.RequestUpgradeStatus; body articles = article codes, comma
//   separated; response UpgradeStatuses): each known article's grade and the seconds left.
// - /api/stages/unlock_bonus (UserProxy.ForceUnlockBonus; body shop_code; response UnlockBonus): opens
//   the bonus of an open shop (and its recharge_amount of bonus items) before its bonus_unlock_level is
//   cleared, for force_unlock_price gems.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Upgrades
	{
		public static void Register(Router router)
		{
			router.Add("/api/stages/upgrade", Access.User, Upgrade);
			router.Add("/api/stages/upgrade_immediately", Access.User, UpgradeImmediately);
			router.Add("/api/stages/upgrade_status", Access.User, UpgradeStatus);
			router.Add("/api/stages/unlock_bonus", Access.User, UnlockBonus);
		}

		public static UpgradeMasterVO.Data? Master(ServerState s, int article, int grade)
		{
			foreach (UpgradeMasterVO.Data m in s.Masters.Get<UpgradeMasterVO.Data>())
				if (m.article_code == article && m.grade == grade) return m;
			return null;
		}

		static object Upgrade(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int article = call.NeedInt("article_code"), grade = call.NeedInt("grade");
			UpgradeMasterVO.Data? next = Master(s, article, grade), first = Master(s, article, 0);
			if (next == null || first == null) throw new ApiException(ErrorCode.Play_UnknownMasterError);
			ShopRecord shop;
			if (!u.Shops.TryGetValue(next.Value.shop_code, out shop) || !shop.Open) throw new ApiException(ErrorCode.Play_StageLockedError);
			UpgradeRecord record = u.Upgrade(article);
			if (record.CompleteAt > call.Now) throw new ApiException(ErrorCode.Play_StageUpgradingError);
			if (grade <= record.Grade) throw new ApiException(ErrorCode.Play_StageAlreadyUpgradeError);
			if (grade != record.Grade + 1) throw new ApiException(ErrorCode.Play_InvalidParamsError);
			if (first.Value.require_clear_level > shop.HighestCleared) throw new ApiException(ErrorCode.Play_StageLockedError);
			int[] gems = Stages.Pay(u, next.Value.price_coin, next.Value.price_gem);
			int remain = next.Value.upgrade_type == (int)UpgradeMasterVO.UPGRADE_TYPE.INTERIOR ? next.Value.req_time : 0;
			record.Grade = grade;
			record.CompleteAt = call.Now + remain;
			return new ResponseDataElements.Upgrade
			{
				coin = next.Value.price_coin,
				free_gem = gems[0],
				paid_gem = gems[1],
				remain_time = remain,
				exp = s.GainExp(u, next.Value.gain_exp),
			};
		}

		static object UpgradeImmediately(Call call)
		{
			UserRecord u = call.User;
			int article = call.NeedInt("article_code");
			UpgradeRecord record = u.Upgrade(article);
			if (record.CompleteAt <= call.Now) throw new ApiException(ErrorCode.Play_StageAlreadyUpgradeError);
			UpgradeMasterVO.Data? master = Master(call.State, article, record.Grade);
			if (master == null) throw new ApiException(ErrorCode.Play_UnknownMasterError);
			int[] gems = Stages.Pay(u, 0, master.Value.no_time_upgrade_gem);
			record.CompleteAt = call.Now;
			return new ResponseDataElements.UpgradeImmediately { free_gem = gems[0], paid_gem = gems[1], applied = true };
		}

		static object UpgradeStatus(Call call)
		{
			List<ResponseDataElements.UpgradeStatus> statuses = new List<ResponseDataElements.UpgradeStatus>();
			foreach (string raw in call.Str("articles", string.Empty).Split(','))
			{
				int article;
				if (!int.TryParse(raw.Trim(), out article) || Master(call.State, article, 0) == null) continue;
				UpgradeRecord record = call.User.Upgrade(article);
				statuses.Add(new ResponseDataElements.UpgradeStatus
				{
					article_code = article,
					grade = record.Grade,
					remain_time = (int)Math.Max(0, record.CompleteAt - call.Now),
				});
			}
			return new ResponseDataElements.UpgradeStatuses { upgrades = statuses.ToArray() };
		}

		/// <summary>The user's upgrades for /api/repairs/shop_upgrades: each article past grade 0, its item (cookware or foodstuff type, interior position) and when its grade is done.</summary>
		public static UserDataRecoveryVO.UpgradeData[] Recovered(ServerState s, UserRecord u)
		{
			List<UserDataRecoveryVO.UpgradeData> upgrades = new List<UserDataRecoveryVO.UpgradeData>();
			foreach (KeyValuePair<int, UpgradeRecord> p in u.Upgrades.Where(p => p.Value.Grade > 0).OrderBy(p => p.Key))
			{
				UpgradeMasterVO.Data? m = Master(s, p.Key, p.Value.Grade);
				if (m == null) continue;
				int code = m.Value.type_code;
				int item = m.Value.upgrade_type == (int)UpgradeMasterVO.UPGRADE_TYPE.INTERIOR ? s.Masters.Get<InteriorMasterVO.Data>().FirstOrDefault(x => x.code == code).position
					: m.Value.upgrade_type == (int)UpgradeMasterVO.UPGRADE_TYPE.COOKWARE ? s.Masters.Get<CookwareMasterVO.Data>().FirstOrDefault(x => x.code == code).cookware_type
					: s.Masters.Get<FoodstuffMasterVO.Data>().FirstOrDefault(x => x.code == code).foodstuff_type;
				upgrades.Add(new UserDataRecoveryVO.UpgradeData
				{
					shop_code = m.Value.shop_code, upgrade_type = m.Value.upgrade_type, type_code = code,
					grade = p.Value.Grade, complete_utime = p.Value.CompleteAt, upgrade_id = item,
				});
			}
			return upgrades.ToArray();
		}

		static object UnlockBonus(Call call)
		{
			UserRecord u = call.User;
			int code = call.NeedInt("shop_code");
			ShopMasterVO.Data? master = call.State.Masters.Shops.Where(x => x.code == code).Cast<ShopMasterVO.Data?>().FirstOrDefault();
			if (master == null) throw new ApiException(ErrorCode.Play_UnknownMasterError);
			ShopRecord shop;
			if (!u.Shops.TryGetValue(code, out shop) || !shop.Open) throw new ApiException(ErrorCode.Play_StageLockedError);
			if (Stages.BonusOpen(shop, master.Value)) throw new ApiException(ErrorCode.Play_InvalidParamsError, 400, "bonus not locked");
			int[] gems = Stages.Pay(u, 0, master.Value.force_unlock_price);
			shop.BonusUnlocked = true;
			return new ResponseDataElements.UnlockBonus { free_gem = gems[0], paid_gem = gems[1] };
		}
	}
}

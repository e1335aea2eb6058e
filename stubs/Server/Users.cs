// Stand-in for the game's server: the users area.
// - /api/users/check (UserProxy.CheckUser, the title's last step; body uuid, device_type; response
//   UserDataRecoveryVO.ResponseChangeDevice): the id of the user that uuid belongs to.
// - /api/users/state (UserProxy.LoadUser, GotoHome; response UserVO.ResponseUser): profile and wallet.
// - /api/users/info (UserProxy.LoadUserInfo, GotoHome; response UserInfoVO.Data): unreceived mails,
//   idle profits ready in the user's shops, achievements reached, events and banners in their time,
//   the collaboration held (Collabos.cs), the gem campaign (CoinDeposits.CampaignOf), review and share flags.
// - /api/users/check_profile, update_profile, display_gem, bridge_user_native_tag_name (the option
//   window's profile and purchase pages), update_push_token (the push token, from the home).
// - /api/users/link_facebook (body facebook_id, facebook_profile_image), unlink_facebook (the option
//   window's sign-in button; response UserVO.ResponseUser): the user's Facebook account, one user each.
// - /api/users/sns_posted_present (body sns_type, GameUtils.SNSType): a shared post's present, a mail
//   made from the rules' "sns_post_present" line, once a day for each network; users/info tells which
//   networks still give it today.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Lib;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Users
	{
		public static void Register(Router router)
		{
			router.Add("/api/users/check", Access.Device, Check);
			router.Add("/api/users/state", Access.User, State);
			router.Add("/api/users/info", Access.User, Info);
			router.Add("/api/users/check_profile", Access.User, CheckProfile);
			router.Add("/api/users/update_profile", Access.User, UpdateProfile);
			router.Add("/api/users/display_gem", Access.User, DisplayGem);
			router.Add("/api/users/bridge_user_native_tag_name", Access.User, BridgeTagName);
			router.Add("/api/users/update_push_token", Access.User, UpdatePushToken);
			router.Add("/api/users/link_facebook", Access.User, LinkFacebook);
			router.Add("/api/users/unlink_facebook", Access.User, UnlinkFacebook);
			router.Add("/api/users/sns_posted_present", Access.User, SnsPostedPresent);
		}

		static object Check(Call call)
		{
			string uuid = call.Str("uuid");
			if (string.IsNullOrEmpty(uuid)) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			Registration.CheckDevice(call.Str("device_type", call.DeviceType));
			UserRecord user = call.State.FindByUuid(uuid);
			if (user == null) throw new ApiException(ErrorCode.Request_UserNotFound);
			// A signed-in user may only ask about its own uuid.
			if (call.User != null && call.User != user) throw new ApiException(ErrorCode.User_InvalidUUIDError);
			user.LastAccessAt = call.Now;
			UserDataRecoveryVO.ResponseChangeDevice response = new UserDataRecoveryVO.ResponseChangeDevice();
			response.user_id = user.Id;
			return response;
		}

		public static UserVO.ResponseUser ResponseUserOf(ServerState s, UserRecord u)
		{
			UserVO.ResponseUser r = new UserVO.ResponseUser();
			r.name = u.Name;
			r.country = u.Country;
			r.free_gem = u.FreeGem;
			r.paid_gem = u.PaidGem;
			r.coin = u.Coin;
			r.user_rank = u.Rank;
			r.user_exp = (int)Math.Min(u.Exp, int.MaxValue);
			r.blood_type = u.BloodType;
			r.constellation = u.Constellation;
			r.favorite_animal = u.FavoriteAnimal;
			r.favorite_food = u.FavoriteFood;
			r.review_available = ReviewAvailable(s, u);
			r.facebook_id = u.FacebookId;
			r.facebook_profile_image = u.FacebookImage;
			r.font_name = LanguageFont(u.Language);
			return r;
		}

		static object State(Call call)
		{
			return ResponseUserOf(call.State, call.User);
		}

		/// <summary>The font bundle of the user's language (the client's own table).</summary>
		static string LanguageFont(int language)
		{
			string font;
			return LanguageMasterVO.FONT_ASSETBUNDLE_TABLE.TryGetValue((LanguageMasterVO.LANGUAGE)language, out font) ? font : string.Empty;
		}

		/// <summary>A review is asked for (with its present) once the user has played a while: rank 3 or more and not reviewed yet.</summary>
		static bool ReviewAvailable(ServerState s, UserRecord u)
		{
			return !u.Reviewed && u.Rank >= s.Rules.Int("review_rank", 3);
		}

		static object Info(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			UserInfoVO.Data d = new UserInfoVO.Data();
			d.mail_count = Mails.InBox(u, call.Now).Count();
			d.profits = Stages.ReadyProfits(s, u, call.Now).Select(p => new ShopProgressVO.Profit { shop_code = p.Shop, max = p.Max }).ToArray();
			d.trophies = Achievements.NewTrophies(s, u, call.Now);
			d.achievement_count = Achievements.Reached(s, u).Count();
			d.ranking_reward_codes = new int[0];
			d.event_info = Events.InfoOf(s, u, call.Now);
			d.collabo_info = Collabos.InfoOf(s, u, call.Now);
			d.campaign = CoinDeposits.CampaignOf(s, u, call.Now);
			d.banners = s.Masters.Get<BannerMasterVO.Data>()
				.Where(b => b.start_display_utime <= call.Now && call.Now < b.end_display_utime && Advertisements.InRegion(b.country, u))
				.OrderBy(b => b.display_order).Select(b => b.code).ToArray();
			d.review_present = new UserInfoVO.ReviewPresent { one_or_more_times_reviewed = u.Reviewed, available = ReviewAvailable(s, u) };
			d.sns_post_present.available = new UserInfoVO.SnsPostPresentAvailable
			{
				everyplay = SnsPresentAvailable(u, GameUtils.SNSType.EVERY_PLAY, call.Now), facebook = SnsPresentAvailable(u, GameUtils.SNSType.FACEBOOK, call.Now),
				twitter = SnsPresentAvailable(u, GameUtils.SNSType.TWITTER, call.Now), line = SnsPresentAvailable(u, GameUtils.SNSType.LINE, call.Now),
			};
			return d;
		}

		static object CheckProfile(Call call)
		{
			// Each profile item may be changed as long as it is not yet set (0 is "not set").
			UserRecord u = call.User;
			UserVO.Changeable c = new UserVO.Changeable();
			c.country = true;
			c.blood_type = u.BloodType == 0;
			c.constellation = u.Constellation == 0;
			c.favorite_animal = u.FavoriteAnimal == 0;
			c.favorite_food = u.FavoriteFood == 0;
			return c;
		}

		static object UpdateProfile(Call call)
		{
			UserVO.Info info = Registration.ReadProfile(call);
			Registration.CheckName(call.State, info.name);
			UserRecord u = call.User;
			if ((u.Constellation != 0 && info.constellation != u.Constellation)
				|| (u.FavoriteAnimal != 0 && info.favorite_animal != u.FavoriteAnimal)
				|| (u.FavoriteFood != 0 && info.favorite_food != u.FavoriteFood))
				throw new ApiException(ErrorCode.User_UnknownProfileError);
			Registration.ApplyProfile(u, info);
			return ResponseUserOf(call.State, u);
		}

		static object DisplayGem(Call call)
		{
			return new UserInfoVO.DisplayGem { free_gem = call.User.FreeGem, paid_gem = call.User.PaidGem };
		}

		/// <summary>The device's push token (MessagingManager), kept for notices; the client reads nothing back.</summary>
		static object UpdatePushToken(Call call)
		{
			string token = call.Str("push_token");
			if (string.IsNullOrEmpty(token) || token.Length > 4096) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			call.User.PushToken = token;
			return new Dictionary<string, object>();
		}

		static object LinkFacebook(Call call)
		{
			string id = call.Str("facebook_id");
			if (string.IsNullOrEmpty(id)) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			if (call.State.Users.Values.Any(o => o != call.User && o.FacebookId == id)) throw new ApiException(ErrorCode.Request_InvalidParamsError, 400, "facebook account linked to another user");
			call.User.FacebookId = id;
			call.User.FacebookImage = call.Str("facebook_profile_image", string.Empty);
			return ResponseUserOf(call.State, call.User);
		}

		static object UnlinkFacebook(Call call)
		{
			call.User.FacebookId = call.User.FacebookImage = string.Empty;
			return ResponseUserOf(call.State, call.User);
		}

		static bool SnsPresentAvailable(UserRecord u, GameUtils.SNSType type, long now)
		{
			int day;
			return !u.SnsPostedDays.TryGetValue((int)type, out day) || day != LoginBonus.DayOf(now);
		}

		static object SnsPostedPresent(Call call)
		{
			GameUtils.SNSType type = (GameUtils.SNSType)call.NeedInt("sns_type");
			if (!Enum.IsDefined(typeof(GameUtils.SNSType), type)) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			if (SnsPresentAvailable(call.User, type, call.Now))
			{
				call.User.SnsPostedDays[(int)type] = LoginBonus.DayOf(call.Now);
				Mails.SendRule(call.State, call.User, "sns_post_present", call.Now);
			}
			return new Dictionary<string, object>();
		}

		static object BridgeTagName(Call call)
		{
			return new UserInfoVO.BridgeNativeUser { native_tag_name = call.User.TagName };
		}
	}
}

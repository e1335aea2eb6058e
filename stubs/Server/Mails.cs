// Stand-in for the game's server: the mail box (presents and news), kept per user.
// - /api/mails (UserProxy.RequestMails, HomeScene.OnMailbox; response MailVO.Response): the user's
//   mails that are still in the box: not received and not expired, newest first.
// - /api/mails/receive (UserProxy.RequestReceiveMailBonus; body mail_group, mail_id; response
//   MailReceivedVO.Data): the contents of one present (MailVO.MailType.ItemReceive) go into the wallet
//   and the mail leaves the box. A mail that is not in the box (unknown, expired, already received, or
//   one without contents) answers Play_MailNotFoundError; contents the wallet cannot hold (over
//   wallet_max_coin / wallet_max_gem of Data/rules.txt) answer User_ResourceOverflowError.
// - /api/mails/receive_all (UserProxy.ReceiveMailBonuses): every present in the box, oldest first,
//   that the wallet can hold; when one cannot be held it stays and "error" is set.
// Mails come from the rules: a new user finds the "welcome_mail" lines in the box (Welcome, called by
// ServerState.CreateUser); a rank-up's additional_bonus_gem ("rankup_present") and an event's ranking
// rewards ("ranking_reward") come the same way. Contents are BonusVO attach types: 1 coin, 2 free gem, 3 paid gem, 4 exp.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Mails
	{
		/// <summary>mail_group of the mails sent to one user (the client sends it back with mail_id).</summary>
		public const int PERSONAL_GROUP = 1;

		static readonly string[] ATTACH_NAMES = { "none", "coin", "free_gem", "paid_gem", "exp" };

		public static void Register(Router router)
		{
			router.Add("/api/mails", Access.User, List);
			router.Add("/api/mails/receive", Access.User, Receive);
			router.Add("/api/mails/receive_all", Access.User, ReceiveAll);
		}

		/// <summary>Puts the rules' welcome mails ("welcome_mail present|news ATTACH AMOUNT DAYS Title|Body") into a new user's box.</summary>
		public static void Welcome(ServerState s, UserRecord u, long now)
		{
			SendRule(s, u, "welcome_mail", now);
		}

		/// <summary>Puts the mails of a rule's lines into the user's box, each line's {0}, {1}, ... filled with the values.</summary>
		public static void SendRule(ServerState s, UserRecord u, string rule, long now, params object[] values)
		{
			foreach (string line in s.Rules.All(rule)) Send(s, u, string.Format(line, values), now);
		}

		/// <summary>Puts one mail made from a rules line ("present|news ATTACH AMOUNT DAYS Title|Body") into the user's box.</summary>
		public static void Send(ServerState s, UserRecord u, string line, long now)
		{
			string[] p = line.Split(new[] { ' ' }, 5, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length < 5) throw new FormatException("rules.txt: mail " + line);
			string[] text = p[4].Split(new[] { '|' }, 2);
			int attach = Array.IndexOf(ATTACH_NAMES, p[1]);
			if (attach < 0) throw new FormatException("rules.txt: mail attach " + p[1]);
			bool present = p[0] == "present";
			u.Mails.Add(new MailRecord
			{
				Id = u.Mails.Count == 0 ? 1 : u.Mails.Max(m => m.Id) + 1,
				Category = (int)(present ? MailVO.CategoryType.Present : MailVO.CategoryType.News),
				MailType = (int)(present ? MailVO.MailType.ItemReceive : MailVO.MailType.Text),
				AttachType = attach,
				AttachNum = int.Parse(p[2]),
				Title = text[0],
				Message = text.Length > 1 ? text[1] : string.Empty,
				CreatedAt = now,
				ExpireAt = now + long.Parse(p[3]) * 86400L,
			});
		}

		/// <summary>Mails still in the box: not received and not expired.</summary>
		public static IEnumerable<MailRecord> InBox(UserRecord u, long now)
		{
			return u.Mails.Where(m => !m.Received && (m.ExpireAt == 0 || m.ExpireAt > now));
		}

		static object List(Call call)
		{
			MailVO.Response r = new MailVO.Response();
			r.mails = InBox(call.User, call.Now).OrderByDescending(m => m.CreatedAt).ThenByDescending(m => m.Id).Select(m => new MailVO.Data
			{
				mail_group = PERSONAL_GROUP,
				mail_id = m.Id,
				title = m.Title,
				body = m.Message,
				mail_type = m.MailType,
				category_type = m.Category,
				url = string.Empty,
				url_type = (int)MailVO.UrlType.Once,
				unsealed = true,
				send_at = m.CreatedAt,
				expire_time = m.ExpireAt,
				attachments = m.AttachType == 0 ? new BonusVO.Data[0] : new[] { new BonusVO.Data { attach_type = m.AttachType, attach_num = m.AttachNum } },
				lottery_id = string.Empty,
			}).ToArray();
			return r;
		}

		/// <summary>Whether the wallet can take the mail's contents.</summary>
		static bool Fits(ServerState s, UserRecord u, MailRecord m)
		{
			long coin = u.Coin, gem = (long)u.FreeGem + u.PaidGem;
			if (m.AttachType == 1) coin += m.AttachNum;
			if (m.AttachType == 2 || m.AttachType == 3) gem += m.AttachNum;
			return coin <= s.Rules.Int("wallet_max_coin", int.MaxValue) && gem <= s.Rules.Int("wallet_max_gem", int.MaxValue);
		}

		/// <summary>Pays a present into the wallet, counts it into the answer and takes it out of the box.</summary>
		static void Pay(ServerState s, UserRecord u, MailRecord m, ref MailReceivedVO.Data r)
		{
			switch (m.AttachType)
			{
				case 1: u.Coin += m.AttachNum; r.coin += m.AttachNum; break;
				case 2: u.FreeGem += m.AttachNum; r.free_gem += m.AttachNum; break;
				case 3: u.PaidGem += m.AttachNum; r.paid_gem += m.AttachNum; break;
				case 4: r.exp += m.AttachNum; break;
			}
			m.Received = true;
		}

		static object Receive(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int group = call.NeedInt("mail_group"), id = call.NeedInt("mail_id");
			MailRecord m = InBox(u, call.Now).FirstOrDefault(x => group == PERSONAL_GROUP && x.Id == id && x.MailType == (int)MailVO.MailType.ItemReceive);
			if (m == null) throw new ApiException(ErrorCode.Play_MailNotFoundError, 400, "mail " + group + "/" + id + " is not in the box");
			if (!Fits(s, u, m)) throw new ApiException(ErrorCode.User_ResourceOverflowError);
			MailReceivedVO.Data r = new MailReceivedVO.Data();
			Pay(s, u, m, ref r);
			s.GainExp(u, r.exp);
			return r;
		}

		static object ReceiveAll(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			MailReceivedVO.Data r = new MailReceivedVO.Data();
			foreach (MailRecord m in InBox(u, call.Now).Where(x => x.MailType == (int)MailVO.MailType.ItemReceive).OrderBy(x => x.CreatedAt).ThenBy(x => x.Id).ToList())
			{
				if (Fits(s, u, m)) Pay(s, u, m, ref r);
				else r.error = true;
			}
			s.GainExp(u, r.exp);
			return r;
		}
	}
}

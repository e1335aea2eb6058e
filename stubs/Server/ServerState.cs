// Stand-in for the game's server: its state, in memory. Users (id, uuid, tag, profile, wallet, rank),
// their shop progress and stage results, login days, tutorials and uploaded play logs; the server-wide
// settings (hosts it hands out, asset version, maintenance). One lock (Sync) guards all of it: each
// API call runs under it. Rules that are data (initial wallet, login bonus days, NG words) are in
// Data/rules.txt and Data/ng_words.txt; the masters (ranks, shops, ...) come from MasterData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Game.Model;

namespace Server
{
	public sealed class ServerState
	{
		public readonly object Sync = new object();

		/// <summary>The hosts /api/registration/environments hands out; RootProxy's tables must know them.</summary>
		public string ApServer = RootProxy.DEFAULT_SERVER_HOST;
		public string CdnServer = RootProxy.DEFAULT_CDN_HOST;

		public int AssetVersion;
		public int ResourceVersion;

		/// <summary>While set and in the future, every API call answers "maintenance" until then (unix seconds).</summary>
		public long MaintenanceUntil;
		/// <summary>Client versions below this (compared part by part) must update; null lets every version in.</summary>
		public string MinimumClientVersion;
		/// <summary>The application is closed for good: every API call says so.</summary>
		public bool Closed;
		/// <summary>Set when the server has newer masters: every answer names this version (X-APP-MASTER-VERSION) and the CDN serves them.</summary>
		public string MasterVersion;

		public readonly Dictionary<int, UserRecord> Users = new Dictionary<int, UserRecord>();
		readonly Dictionary<string, int> m_idByUuid = new Dictionary<string, int>(StringComparer.Ordinal);
		readonly HashSet<string> m_tags = new HashSet<string>(StringComparer.Ordinal);
		int m_nextId = 100001;
		readonly Random m_random = new Random();

		public readonly Rules Rules;
		public Bundles Bundles { get; private set; }
		public readonly MasterData Masters;
		/// <summary>News shown on the title's information page (newest first).</summary>
		public readonly List<string> Informations = new List<string>();

		public ServerState()
		{
			Rules = new Rules(Resource.Text("rules.txt"), Resource.Text("ng_words.txt"));
			Masters = new MasterData();
			Bundles = new Bundles(Resource.Text("bundles.txt"), Masters);
			AssetVersion = Rules.Int("asset_version", 1);
			ResourceVersion = Rules.Int("resource_version", 1);
			Informations.AddRange(Rules.All("information"));
		}

		/// <summary>Reads the masters from the app's StreamingAssets folder (the one the client uses) and remakes the bundle list from them.</summary>
		public void LoadMasters(string streamingAssetsPath)
		{
			Masters.Load(streamingAssetsPath);
			Bundles = new Bundles(Resource.Text("bundles.txt"), Masters);
		}

		/// <summary>What is saved of the state: the users, the next id and the clock's offset.</summary>
		sealed class Snapshot
		{
			public int NextId;
			public long ClockOffset;
			public List<UserRecord> Users = new List<UserRecord>();
		}

		static readonly JsonSerializerOptions JSON = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		/// <summary>Writes the users to a JSON file (through a temporary file, so a reader never sees half of it).</summary>
		public void Save(string path)
		{
			Snapshot snapshot = new Snapshot { NextId = m_nextId, ClockOffset = ClockOffset, Users = Users.Values.OrderBy(u => u.Id).ToList() };
			string temp = path + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(snapshot, JSON));
			File.Move(temp, path, true);
		}

		/// <summary>Takes the users (and the clock's offset) from a file written by Save, in place of the ones held.</summary>
		public void Load(string path)
		{
			Snapshot snapshot = JsonSerializer.Deserialize<Snapshot>(File.ReadAllText(path), JSON);
			Users.Clear();
			m_idByUuid.Clear();
			m_tags.Clear();
			ClockOffset = snapshot.ClockOffset;
			foreach (UserRecord u in snapshot.Users)
			{
				Users[u.Id] = u;
				m_idByUuid[u.Uuid] = u.Id;
				m_tags.Add(u.TagName);
			}
			m_nextId = Math.Max(snapshot.NextId, Users.Keys.DefaultIfEmpty(100000).Max() + 1);
		}

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>Seconds the server's clock runs ahead of the real one: tests and the Player's "days" command let days pass with it.</summary>
		public long ClockOffset;

		/// <summary>The server's time (unix seconds): the real clock moved on by ClockOffset.</summary>
		public long Clock()
		{
			return Now() + ClockOffset;
		}

		public Random Random { get { return m_random; } }

		public UserRecord FindByUuid(string uuid)
		{
			int id;
			if (uuid == null || !m_idByUuid.TryGetValue(uuid, out id)) return null;
			return Users[id];
		}

		/// <summary>A new user with a fresh id and tag, the rules' starting wallet and every default-open shop.</summary>
		public UserRecord CreateUser(string uuid, long now)
		{
			UserRecord user = new UserRecord();
			user.Id = m_nextId++;
			user.Uuid = uuid;
			user.TagName = NewTag();
			user.Coin = Rules.Int("initial_coin", 0);
			user.FreeGem = Rules.Int("initial_free_gem", 0);
			user.Rank = 1;
			user.CreatedAt = now;
			user.LastAccessAt = now;
			foreach (Game.VO.ShopMasterVO.Data shop in Masters.Shops)
				if (shop.require_player_level == 0) user.Shop(shop.code).Open = true;
			Mails.Welcome(this, user, now);
			Users[user.Id] = user;
			m_idByUuid[uuid] = user.Id;
			return user;
		}

		/// <summary>A tag of 9 letters and digits, unique among users (what the title shows as "ID : tag").</summary>
		string NewTag()
		{
			while (true)
			{
				string tag = NewCode(9);
				if (m_tags.Add(tag)) return tag;
			}
		}

		/// <summary>Letters and digits that cannot be mistaken for each other.</summary>
		public string NewCode(int length)
		{
			const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			StringBuilder b = new StringBuilder(length);
			for (int i = 0; i < length; i++) b.Append(letters[m_random.Next(letters.Length)]);
			return b.ToString();
		}

		public UserRecord FindByTransferCode(string code)
		{
			return Users.Values.FirstOrDefault(u => u.TransferCode == code);
		}

		/// <summary>The user now belongs to another device's uuid (a device change); the old uuid finds nobody.</summary>
		public void MoveUser(UserRecord user, string uuid)
		{
			m_idByUuid.Remove(user.Uuid);
			user.Uuid = uuid;
			m_idByUuid[uuid] = user.Id;
		}

		/// <summary>The answer every API call gets instead of its own while the server says so, or null.</summary>
		public Reply Notice(Call call)
		{
			if (Closed) return Reply.Fail(400, (ErrorCode)ApiStatus.EApplicationStatus.CLOSED_APPLICATION);
			if (MaintenanceUntil > call.Now)
			{
				Reply r = Reply.Fail(503, ErrorCode.Request_ForceMaintenanceMode);
				r.Headers["X-App-Force-Maintenance"] = MaintenanceUntil.ToString();
				return r;
			}
			if (MinimumClientVersion != null && CompareVersions(call.ClientVersion, MinimumClientVersion) < 0)
				return Reply.Fail(400, ErrorCode.Request_ForbiddenClientError);
			return null;
		}

		/// <summary>Compares dotted versions part by part (numbers as numbers); a part that is no number counts as 0.</summary>
		public static int CompareVersions(string a, string b)
		{
			string[] x = (a ?? "").Split('.'), y = (b ?? "").Split('.');
			for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
			{
				long p, q;
				long.TryParse(i < x.Length ? x[i] : "0", out p);
				long.TryParse(i < y.Length ? y[i] : "0", out q);
				if (p != q) return p < q ? -1 : 1;
			}
			return 0;
		}

		/// <summary>
		/// Adds exp and ranks up as the client does (UserProxy.AddExpAndCheckLevelUp): exp counts within
		/// the rank; while it reaches the next rank's "exp" the rank goes up, that exp is used up and the
		/// new rank's bonus coin and gem are paid (its additional_bonus_gem is a present mail); at the last rank exp stays 0. Without rank masters
		/// exp only grows.
		/// </summary>
		public Game.VO.ResponseDataElements.Exp GainExp(UserRecord user, int gain)
		{
			Game.VO.ResponseDataElements.Exp e = new Game.VO.ResponseDataElements.Exp();
			e.gain = gain;
			Dictionary<int, Game.VO.RankupMasterVO.Data> ranks = new Dictionary<int, Game.VO.RankupMasterVO.Data>();
			foreach (Game.VO.RankupMasterVO.Data r in Masters.Rankups)
				if (!ranks.ContainsKey(r.rank)) ranks[r.rank] = r;
			user.Exp += Math.Max(0, gain);
			while (ranks.ContainsKey(user.Rank))
			{
				Game.VO.RankupMasterVO.Data next;
				if (!ranks.TryGetValue(user.Rank + 1, out next)) { user.Exp = 0; break; }
				if (user.Exp < next.exp) break;
				user.Rank++;
				user.Exp -= next.exp;
				user.Coin += next.bonus_coin;
				user.FreeGem += next.bonus_gem;
				e.rankup = true;
				e.bonus_coin += next.bonus_coin;
				e.bonus_gem += next.bonus_gem;
				// The rank-up window calls additional_bonus_gem a present: it comes as a mail (the client adds none of it).
				if (next.additional_bonus_gem > 0) Mails.SendRule(this, user, "rankup_present", Clock(), next.additional_bonus_gem, user.Rank);
			}
			e.rank = user.Rank;
			e.exp = user.Exp;
			return e;
		}
	}

	public sealed class UserRecord
	{
		public int Id;
		public string Uuid;
		public string TagName;
		public string Name = string.Empty;
		public int Country;
		public int Constellation;
		public int BloodType;
		public int Language;
		public int FavoriteAnimal;
		public int FavoriteFood;
		public string DeviceType;
		public string PushToken;
		/// <summary>The code that moves this user to another device (Bridge), while one is issued.</summary>
		public string TransferCode;

		public int Coin;
		public int FreeGem;
		public int PaidGem;
		public int Rank = 1;
		/// <summary>Exp within the current rank (as the client keeps it).</summary>
		public long Exp;

		public string FacebookId = string.Empty;
		public string FacebookImage = string.Empty;

		public long CreatedAt;
		public long LastAccessAt;

		/// <summary>Days on which the user logged in (yyyyMMdd, server's UTC day), for the login bonus.</summary>
		public List<int> LoginDates = new List<int>();
		/// <summary>Consecutive login days counted for the login bonus table.</summary>
		public int LoginStreak;
		/// <summary>The comeback (special) login bonus running (its master code, 0 when none) and its days received ('1' each).</summary>
		public int SpecialBonusCode;
		public string SpecialBonusDays = string.Empty;

		public bool Reviewed;
		/// <summary>The day (yyyyMMdd) of the last shared post that gave its present, by network (GameUtils.SNSType).</summary>
		public Dictionary<int, int> SnsPostedDays = new Dictionary<int, int>();
		public HashSet<int> ClearedTutorials = new HashSet<int>();
		public HashSet<int> ClearedStageTutorials = new HashSet<int>();
		public Dictionary<int, ShopRecord> Shops = new Dictionary<int, ShopRecord>();
		/// <summary>Play logs taken in, by their key (shop, level, play start, log index): an upload seen twice counts once.</summary>
		public HashSet<string> PlayLogKeys = new HashSet<string>();
		public List<MailRecord> Mails = new List<MailRecord>();
		/// <summary>Ranking events taken part in (event code -> best score) and those whose reward was handed out.</summary>
		public Dictionary<int, long> EventScores = new Dictionary<int, long>();
		public HashSet<int> EventsRewarded = new HashSet<int>();
		/// <summary>Achievements whose reward was received (codes).</summary>
		public HashSet<int> AchievementsReceived = new HashSet<int>();
		/// <summary>Trophies the user has ("type:code" -> when got), those the client has taken, the medals shown in rankings.</summary>
		public Dictionary<string, long> Trophies = new Dictionary<string, long>();
		public HashSet<string> TrophiesTaken = new HashSet<string>();
		public Game.VO.MedalVO.Selected[] ShownMedals = new Game.VO.MedalVO.Selected[0];
		/// <summary>Event items collected in event stages (event code -> item code -> count).</summary>
		public Dictionary<int, Dictionary<int, int>> EventItems = new Dictionary<int, Dictionary<int, int>>();
		/// <summary>Coins earned in stages over the user's life.</summary>
		public long CoinEarned;
		/// <summary>The advertisement offered last (0 once paid), when each was offered, and how many paid today.</summary>
		public Dictionary<int, long> AdvertisementOffered = new Dictionary<int, long>();
		public int AdvertisementCode;
		public int AdvertisementDate;
		public int AdvertisementsRewardedToday;

		/// <summary>Collaborations taken part in (collabo code -> stamps, unlock, rewards handed out).</summary>
		public Dictionary<int, CollaboRecord> Collabos = new Dictionary<int, CollaboRecord>();

		public CollaboRecord Collabo(int code)
		{
			CollaboRecord c;
			if (!Collabos.TryGetValue(code, out c)) Collabos[code] = c = new CollaboRecord();
			return c;
		}

		/// <summary>The user's seats of each bingo (by bingo code), in the master's seat order.</summary>
		public Dictionary<int, List<BingoSeatState>> Bingos = new Dictionary<int, List<BingoSeatState>>();

		public List<BingoSeatState> BingoSeats(int bingoCode, List<int> seatCodes)
		{
			List<BingoSeatState> seats;
			if (!Bingos.TryGetValue(bingoCode, out seats))
				Bingos[bingoCode] = seats = seatCodes.Select(c => new BingoSeatState { SeatCode = c }).ToList();
			return seats;
		}

		/// <summary>Gem purchases: coin deposits in the order made; when each gem campaign (by code) started for the user.</summary>
		public List<DepositRecord> Deposits = new List<DepositRecord>();
		public Dictionary<int, long> CampaignStarts = new Dictionary<int, long>();
		/// <summary>Upgrades by upgrade_masters article code.</summary>
		public Dictionary<int, UpgradeRecord> Upgrades = new Dictionary<int, UpgradeRecord>();

		public UpgradeRecord Upgrade(int article)
		{
			UpgradeRecord record;
			if (!Upgrades.TryGetValue(article, out record)) Upgrades[article] = record = new UpgradeRecord();
			return record;
		}

		public ShopRecord Shop(int code)
		{
			ShopRecord shop;
			if (!Shops.TryGetValue(code, out shop)) Shops[code] = shop = new ShopRecord { Code = code };
			return shop;
		}
	}

	public sealed class ShopRecord
	{
		public int Code;
		public bool Open;
		/// <summary>The bonus was opened with gems (/api/stages/unlock_bonus) before bonus_unlock_level was cleared.</summary>
		public bool BonusUnlocked;
		/// <summary>Since when idle profit builds up (unix seconds; 0 until a level is cleared).</summary>
		public long ProfitSince;
		public Dictionary<int, LevelRecord> Levels = new Dictionary<int, LevelRecord>();
		/// <summary>Bonus items bought (/api/stages/charge_bonus) and used in stages (their results' used_bonus).</summary>
		public int BonusCharged, BonusUsed;

		public LevelRecord Level(int level)
		{
			LevelRecord l;
			if (!Levels.TryGetValue(level, out l)) Levels[level] = l = new LevelRecord { Level = level };
			return l;
		}

		/// <summary>The highest normal level cleared (0 when none); the extra stage, kept as level 41, is no normal level.</summary>
		public int HighestCleared
		{
			get { return Levels.Values.Where(l => l.Cleared && l.Level <= Stages.NORMAL_LEVELS).Select(l => l.Level).DefaultIfEmpty(0).Max(); }
		}
	}

	/// <summary>An upgrade article's grade (0 = not upgraded) and when that grade is done (unix seconds).</summary>
	public sealed class UpgradeRecord
	{
		public int Grade;
		public long CompleteAt;
	}

	/// <summary>A gem purchase: made before the store is paid, credited (unix seconds, 0 not yet) with the store's transaction.</summary>
	public sealed class DepositRecord
	{
		public int Id;
		public string ProductId;
		public int Store;
		public int Campaign;
		public int Yen;
		public long CreatedAt;
		public long CreditedAt;
		public string TransactionId;
	}

	public sealed class LevelRecord
	{
		public int Level;
		public bool Cleared;
		public int PlayCount;
		public int Score;
		public int MaxEarnings;
		public int Stars;
		public int Combo;
		public int Perfect;
		public string MovieUrl = string.Empty;
		public long ScoreUpdatedAt;
	}

	public sealed class MailRecord
	{
		public int Id;
		public string Title = string.Empty;
		public string Message = string.Empty;
		public int AttachType;
		public int AttachNum;
		public long CreatedAt;
		public bool Received;
		/// <summary>MailVO.CategoryType and MailVO.MailType; when it leaves the box unreceived (unix seconds, 0 never).</summary>
		public int Category;
		public int MailType;
		public long ExpireAt;
	}

	/// <summary>The server's rules that are data: "key value..." lines of Data/rules.txt, and the NG words.</summary>
	public sealed class Rules
	{
		readonly List<KeyValuePair<string, string>> m_lines = new List<KeyValuePair<string, string>>();
		public readonly List<string> NgWords = new List<string>();

		public Rules(string rules, string ngWords)
		{
			foreach (string raw in rules.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int space = line.IndexOfAny(new[] { ' ', '\t' });
				if (space < 0) m_lines.Add(new KeyValuePair<string, string>(line, string.Empty));
				else m_lines.Add(new KeyValuePair<string, string>(line.Substring(0, space), line.Substring(space + 1).Trim()));
			}
			foreach (string raw in ngWords.Split('\n'))
			{
				string word = raw.Trim();
				if (word.Length > 0 && !word.StartsWith("#")) NgWords.Add(NormalizeName(word));
			}
		}

		public string Get(string key)
		{
			foreach (KeyValuePair<string, string> p in m_lines)
				if (p.Key == key) return p.Value;
			return null;
		}

		public int Int(string key, int fallback)
		{
			int v;
			return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : fallback;
		}

		/// <summary>Every value given for the key, in file order.</summary>
		public IEnumerable<string> All(string key)
		{
			return m_lines.Where(p => p.Key == key).Select(p => p.Value);
		}

		/// <summary>Lower case, width-folded (NFKC), without spaces and marks: what the NG check compares.</summary>
		public static string NormalizeName(string name)
		{
			StringBuilder b = new StringBuilder();
			foreach (char c in name.Normalize(NormalizationForm.FormKC).ToLowerInvariant())
				if (char.IsLetterOrDigit(c)) b.Append(c);
			return b.ToString();
		}
	}

	/// <summary>The server's data files, built into the assembly (Data/*.txt).</summary>
	static class Resource
	{
		public static string Text(string name)
		{
			using (Stream s = typeof(Resource).Assembly.GetManifestResourceStream("Server.Data." + name))
			{
				if (s == null) throw new FileNotFoundException("server data file missing: Data/" + name);
				using (StreamReader r = new StreamReader(s, Encoding.UTF8)) return r.ReadToEnd();
			}
		}
	}
}

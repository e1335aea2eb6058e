/*
 * Plays scripted sessions through PlayerRun and searches its log of scenes, HTTP calls, sounds and
 * dumped UI text. It also drives RootProxy, SoundManager and a StandInServer directly for the
 * recovery and volume rules. Scripts are arrays of steps such as send, tap, slide and wait, joined
 * from shared pieces: sign-up, the home's popups and tutorial, going back to the title, and
 * restarting. A PlayerRun can be played again with its data folder kept, so a later script sees
 * what an earlier one saved.
 */
using System;
using System.IO;
using System.Linq;
using Core;
using Game.Model;
using Game.VO;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
	/// <summary>Options, device change, Facebook, push, sharing, sound; and the recovery and volume rules.</summary>
	public class OptionsDeviceTests : OnPhone
	{
		/// <summary>The home's first popups and its tutorial, after the sign-up.</summary>
		static readonly string[] Home = Scripts.Popups.Concat(Scripts.Tutorial).ToArray();
		/// <summary>
		/// Opens the menu, asks for the title and confirms the alert. The waits give each popup and
		/// the scene change time to finish.
		/// </summary>
		static readonly string[] BackToTitle = { "send CommonHeader OnMenu", "wait 1", "send NewOption_01 OnBackTitle", "wait 1", "tap Alertbox/yesButton", "wait 8" };
		/// <summary>
		/// Starts again from the title without signing up, for a run whose data is already saved.
		/// </summary>
		static readonly string[] Restart = { "wait 8", "send TitleScene OnGameStart", "wait 12" };

		/// <summary>
		/// Flattens the script pieces in order so they play as one script.
		/// </summary>
		static string[] Join(params string[][] parts) { return parts.SelectMany(p => p).ToArray(); }

		[Fact]
		public void OptionsKeepTheVolumesChangeTheProfileAndOpenTheirPages()
		{
			// The first name is refused by the server, and after the alert is closed a second name
			// is accepted. The Facebook button is pressed twice, which links and then unlinks the
			// account.
			using (PlayerRun run = new PlayerRun().Play(Join(Scripts.SignUp, Home, new[]
			{
				"send CommonHeader OnMenu", "wait 1", "slide bgmVolumeSlider 0.8", "send NewOption_01 OnBgmVolumeChanged",
				"slide seVolumeSlider 0.1", "send NewOption_01 OnSeVolumeChanged",
				"send NewOption_01 OnProfile", "wait 2", "send Profile OnNameValueChanged Site Admin", "send Profile OnPushOkButton", "wait 2", "dump",
				"tap Alertbox/okButton", "send Profile OnNameValueChanged Bob", "send Profile OnPushOkButton", "wait 2",
				"send NewOption_01 OnFB", "wait 2", "send NewOption_01 OnFB", "wait 2",
				"send NewOption_01 OnOther", "wait 1", "send NewOption_02 OnUserPolicy", "send NewOption_02 OnCredit", "send NewOption_02 OnHelp", "wait 2",
				"send NewOption_01 OnClose", "wait 1",
			}, BackToTitle)))
			{
				Assert.True(run.Has("/api/users/update_profile.mpac (via 127.0.0.1") && run.Log.Any(l => l.Contains("update_profile") && l.EndsWith("-> 400")));
				Assert.True(run.Has("Alertbox(Clone)/messageText \"入力された名前は使用することができません。"));
				Assert.Contains(run.Log, l => l.Contains("update_profile") && l.EndsWith("-> 200"));
				foreach (string api in new[] { "link_facebook", "unlink_facebook", "bridge_user_native_tag_name" })
					Assert.Contains(run.Log, l => l.Contains("/api/users/" + api + ".mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("[WebView] http://cache.app.example/resources/1/common_html/ja/term.html"));
				Assert.True(run.Has("[WebView] http://cache.app.example/resources/1/common_html/en/credit.html"));
				Assert.True(run.Has("support.html"));
				Assert.True(run.Has("[Scene] GotoTitle"));
				run.NoExceptions();

				// The next start: the volumes set are the ones heard and shown.
				run.Play(Join(Restart, new[] { "send CommonHeader OnMenu", "wait 1", "dump" }));
				// The sliders' 0.8 and 0.1 show as tenths and the music plays at 0.80. Both
				// volumes were therefore saved before the return to the title.
				Assert.True(run.Has("NewOption_01(Clone)/bgmVolumeText \"8/10\""));
				Assert.True(run.Has("NewOption_01(Clone)/seVolumeText \"1/10\""));
				Assert.True(run.Has("[Sound] playing home volume 0.80"));
				Assert.True(run.Has("CommonHeader(Clone)/nameText \"Bob\""));
			}
		}

		[Fact]
		public void ANewPhoneTakesOverTheUserThroughTheTransferSiteAndTheRepairs()
		{
			// Phone 1 goes home once after its tutorial, so the server holds it cleared.
			using (PlayerRun phone1 = new PlayerRun().Play(Join(Scripts.SignUp, Home, BackToTitle, Restart, BackToTitle, new[] { "send TitleScene OnChangeDevice", "wait 1" })))
			using (PlayerRun phone2 = new PlayerRun())
			{
				// The transfer code is read from the last log line of the transfer site's top
				// page: the text after its label, up to the next space.
				string code = phone1.Log.Last(l => l.Contains("reg/top")).Split("Transfer code: ")[1].Split(' ')[0];
				Directory.CreateDirectory(phone2.DataPath);
				// Copying only the server state gives the second phone the same server data while
				// its own app data stays empty, so it starts as a new install.
				File.Copy(Path.Combine(phone1.DataPath, "server-state.json"), Path.Combine(phone2.DataPath, "server-state.json"));
				// The second phone first recovers, then opens the device change, posts the code to
				// the web view and closes it, which moves the user onto it.
				phone2.Play("wait 8", "send TitleScene OnRecovery", "wait 1", "send Recovery OnRecovery", "wait 8",
					"send TitleScene OnChangeDevice", "wait 1", "web code=" + code, "send WebViewWindow OnClose", "wait 15", "dump");
				Assert.True(phone2.Has("[Popup] Recovery"));
				Assert.True(phone2.Has("[Scene] GotoTitle"));
				Assert.True(phone2.Has("update/done -> 200: Your data has moved to this device."));
				Assert.Contains(phone2.Log, l => l.Contains("/api/users/check.mpac") && l.EndsWith("-> 200"));
				// Every repair call must succeed, since together they rebuild the local tables
				// from the server.
				foreach (string api in new[] { "user", "shops", "shop_levels", "shop_extra_levels", "shop_upgrades", "trophies", "achievements", "tutorials", "stage_tutorials" })
					Assert.Contains(phone2.Log, l => l.Contains("/api/repairs/" + api + ".mpac") && l.EndsWith("-> 200"));
				Assert.True(phone2.Has("[Scene] Home"));
				Assert.True(phone2.Has("CommonHeader(Clone)/nameText \"Alice\""));
				// The home tutorial was cleared on the first phone.
				Assert.False(phone2.Has("CommonTutorialWindow(Clone)/message"));
				phone2.NoExceptions();
			}
		}

		[Fact]
		public void FacebookSignInFromTheTitleStaysLinkedAtTheNextStart()
		{
			using (PlayerRun run = new PlayerRun().Play(Scripts.SignUp))
			{
				// Signs in with Facebook at the title, then starts the game and opens the menu so
				// the button text can be dumped.
				run.Play(Join(new[] { "wait 8", "send TitleScene OnLogIn", "wait 2", "dump", "send TitleScene OnGameStart", "wait 12" }, Home, new[] { "send CommonHeader OnMenu", "wait 1", "dump" }));
				// Linked from the title, then again by the way home (the session is kept on the phone).
				Assert.Equal(2, run.Log.Count(l => l.Contains("/api/users/link_facebook.mpac") && l.EndsWith("-> 200")));
				Assert.True(run.Has("NewOption_01(Clone)/fbButtonText \"サインアウト\""));
				Assert.Contains("\"FacebookId\": \"100000000000001\"", run.ServerState());
				run.NoExceptions();
			}
		}

		[Fact]
		public void ThePushTokenIsSentOnceForTheInstall()
		{
			using (PlayerRun run = new PlayerRun().Play(Join(Scripts.SignUp, Home)))
			{
				// Sent once the home's start-up popups are through.
				Assert.Equal(1, run.Count("/api/users/update_push_token.mpac"));
				Assert.Contains(File.ReadAllText(Path.Combine(run.DataPath, "firebase_token")), run.ServerState());
				run.Play(Restart);
				Assert.True(run.Has("[Scene] Home"));
				// The count is 1 after the first play and 0 after the restart, so Count covers
				// only the latest Play.
				Assert.Equal(0, run.Count("/api/users/update_push_token.mpac"));
			}
		}

		[Fact]
		public void ASharedPostGivesItsPresentOnceADay()
		{
			// "days 1" moves the clock a day forward between the second and third share.
			using (PlayerRun run = new PlayerRun().Play(Join(Scripts.SignUp, Home, new[] { "tap facebookButton", "wait 2", "tap facebookButton", "wait 2", "days 1", "tap facebookButton", "wait 2" })))
			{
				Assert.Equal(3, run.Count("[Device] com.android.social.SocialShare.Post("));
				Assert.Equal(3, run.Log.Count(l => l.Contains("/api/users/sns_posted_present.mpac") && l.EndsWith("-> 200")));
				// All three posts reach the server, but only two presents are given, because the
				// second share on the same day gets none.
				Assert.Equal(2, run.ServerState().Split("Thanks for sharing").Length - 1);
				run.NoExceptions();
			}
		}

		[Fact]
		public void MusicAndEffectsFollowTheScenesAtTheSetVolume()
		{
			using (PlayerRun run = new PlayerRun().Play(Join(Scripts.SignUp, Scripts.ToTheStage, new[] { "wait 2", "dump" })))
			{
				Assert.True(run.Has("[Sound] play home loop volume 0.40"));
				Assert.True(run.Has("[Sound] se Prepro_se_001 volume 0.40"));
				// The stage's music fades in while the home's fades out and stops.
				int stage = run.Log.IndexOf("[Scene] Stage");
				// Searching only after the Stage scene line keeps the home's earlier play lines
				// from matching.
				Assert.True(stage > 0 && run.Log.Skip(stage).Any(l => l.StartsWith("[Sound] play japan1 loop")));
				Assert.Contains("[Sound] stop home", run.Log.Skip(stage));
				// The last playing line must be the stage music, so the home music is no longer
				// heard.
				Assert.Equal("  [Sound] playing japan1 volume 0.40", run.Log.Last(l => l.StartsWith("  [Sound] playing")));
			}
		}

		[Fact]
		public void RecoveryRebuildsTheLocalTablesFromTheServer()
		{
			// Loads the masters and the local user, then gives the user a fresh UUID that the
			// server record is created under.
			LoadOriginMasters();
			UserProxy users = RootProxy.GetInstance.GetUserProxy();
			users.LoadUser();
			string uuid = Guid.NewGuid().ToString();
			users.GetUser().SetUUID(uuid);
			using (Server.StandInServer server = new Server.StandInServer())
			{
				server.State.LoadMasters(UnityEngine.Application.streamingAssetsPath);
				Server.UserRecord u = server.State.CreateUser(uuid, Server.ServerState.Now());
				u.Name = "Carol";
				u.Coin = 4321;
				// Shop 2 gets two cleared levels with 3 and 2 stars, and level 2 gets a score, so
				// the rebuilt rows can be summed and compared.
				Server.ShopRecord shop = u.Shop(2);
				shop.Level(1).Cleared = shop.Level(2).Cleared = true;
				shop.Level(1).PlayCount = shop.Level(2).PlayCount = 1;
				shop.Level(1).Stars = 3;
				shop.Level(2).Stars = 2;
				shop.Level(2).Score = 777;
				u.ClearedTutorials.UnionWith(new[] { 1, 2 });
				// The pot (upgrade article 2510, cookware type 1) at grade 1, and one trophy.
				u.Upgrade(2510).Grade = 1;
				u.Trophies["1:5"] = 1700000000;
				server.Start();
				HostMap.Set(RootProxy.DEFAULT_SERVER_HOST, "127.0.0.1:" + server.Port);
				try
				{
					bool done = false, failed = false;
					// RecoveryData runs as a coroutine on a probe object, and the test waits up to
					// 20 seconds for either callback.
					Probe.Make().StartCoroutine(users.RecoveryData(() => done = true, () => failed = true));
					Assert.True(Run(() => done || failed, 20f));
					Assert.True(done);
				}
				finally
				{
					HostMap.Set(RootProxy.DEFAULT_SERVER_HOST, null);
				}
				// The local user takes the server's id and name but keeps its own UUID.
				Assert.Equal(u.Id, users.GetUser().GetId());
				Assert.Equal("Carol", users.GetUser().GetName());
				Assert.Equal(uuid, users.GetUser().GetUUID());
				Assert.True(users.IsRepaired());
				Assert.Equal(new[] { 1, 2 }, GamePrefs.GetIntArray("CLEARED_TUTORIAL_CODES"));
				// The shop's row holds the highest level and the stars of all its levels.
				LocalDataBuilder local = LocalDataBuilder.GetInstance();
				ShopProgressVO.Data row = local.LoadData<ShopProgressVO.Data>(new LocalDataBuilder.WherePair("shop_code", 2));
				// Level 2 is the highest cleared level, and the stars sum to 3 + 2 = 5.
				Assert.Equal(2, row.highest_cleard_level);
				Assert.Equal(5, row.clear_star_num);
				Assert.Equal(1, row.kitchen_progress);
				// The cookware row for shop 2, type 1 carries the upgrade's grade as its level.
				KitchenVO.Data pot = local.LoadData<KitchenVO.Data>(LocalDataBuilder.COOKWARE_TABLE_NAME, new LocalDataBuilder.WherePair("shop_code", 2), new LocalDataBuilder.WherePair("type", 1));
				Assert.Equal(1, pot.level);
				Assert.Equal(1700000000, local.LoadData<TrophyVO.Data>(new LocalDataBuilder.WherePair("code", 5)).acquired_at);
				Assert.Equal(777, local.LoadData<ShopLevelProgressVO.Data>(new LocalDataBuilder.WherePair("shop_code", 2), new LocalDataBuilder.WherePair("level", 2)).score);
			}
		}

		[Fact]
		public void VolumesAreKeptOnlyOnceSaved()
		{
			// getInstance builds a manager when none exists, and a fresh one starts at 0.4 for
			// both volumes.
			SoundManager sound = SoundManager.getInstance;
			Assert.Equal(0.4f, sound.GetBgmVolume());
			sound.SetBgmVolume(0.7f);
			// seVolume is written straight into m_config, which is not saved on its own.
			sound.m_config.seVolume = 0.2f;
			// A new start reads what was saved: nothing yet.
			sound = Restarted(sound);
			Assert.Equal(0.4f, sound.GetBgmVolume());
			Assert.Equal(0.4f, sound.m_config.seVolume);
			sound.SetBgmVolume(0.7f);
			sound.m_config.seVolume = 0f;
			// Only SaveVolume keeps the volumes, so the first change was lost at the restart. This
			// one survives, including a zero effect volume.
			sound.SaveVolume();
			sound = Restarted(sound);
			Assert.Equal(0.7f, sound.GetBgmVolume());
			Assert.Equal(0f, sound.m_config.seVolume);
			// A silent effect volume plays nothing.
			Assert.Equal(-1, sound.PlaySe(SoundManager.Se.Tap, null, true));
		}

		/// <summary>
		/// DestroyImmediate removes the manager at once, so getInstance builds a new one that reads
		/// the saved volumes as a new start would.
		/// </summary>
		static SoundManager Restarted(SoundManager sound)
		{
			UnityEngine.Object.DestroyImmediate(sound.gameObject);
			return SoundManager.getInstance;
		}
	}
}

/*
 * Drives scripted player runs through PlayerRun, whose script lines send messages to scene
 * objects, tap buttons, wait, dump the screen and switch the server's state. The tests then search
 * the run's log for requests, popups, scene changes and exceptions. One run is reused across
 * several Play calls inside a using block, so later checks see the state that earlier steps left
 * behind. The last test skips the player: it feeds headers straight into BaseProxy's private
 * parser and reads the static notice flags, master versions and bundle list that the parser sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game.Common;
using Game.Model;
using Xunit;

namespace Game.Tests
{
	/// <summary>Asset bundle downloads, the master update, ads and the server's error answers.</summary>
	public class DownloadsAdsErrorsTests : OnPhone
	{
		/// <summary>
		/// A full download started from the title. The download window's open and close animation
		/// callbacks are sent by hand around OnYes, and a final wait of 8 lets the bundles arrive.
		/// </summary>
		static readonly string[] DownloadAll =
		{
			"send TitleScene OnDownloadData", "wait 1", "send DataDownloadWindow FinishedOpenAnimation",
			"send DataDownloadWindow OnYes", "wait 1", "send DataDownloadWindow FinishedCloseAnimation", "wait 8",
		};

		[Fact]
		public void TheTitleDownloadsEveryBundleOnceAndTheRecoveryDeletesThem()
		{
			using (PlayerRun run = new PlayerRun().Play(Scripts.SignUp))
			{
				// The sign-up already fetched the home pack, which the second Play must not
				// repeat.
				Assert.True(run.Has("/Assets/Android/1/home_pack (via"));
				run.Play(new[] { "wait 8" }.Concat(DownloadAll).Concat(new[] {
					"dump", "tap TitleScene/allDownloadButton", "send TitleScene OnRecovery", "wait 1",
					"send Recovery FinishedOpenAnimation", "send Recovery OnRecovery", "wait 10" }).ToArray());
				Assert.Contains(run.Log, l => l.Contains("GET http://cache.app.example/Assets/Android/1/result ") && l.EndsWith("-> 200"));
				// Downloaded on the way home before: not again.
				Assert.False(run.Has("/Assets/Android/1/home_pack (via"));
				Assert.True(run.Has("TitleScene/allDownloadButton [button, off]"));
				Assert.True(run.Has("[Error] nothing to tap: TitleScene/allDownloadButton"));
				Assert.True(run.Has("[Scene] GotoTitle"));
				// After recovery only the font folder is left under Assets, so the recovery
				// deleted every downloaded bundle folder.
				Assert.Equal(new[] { "font" }, Directory.GetDirectories(Path.Combine(run.DataPath, "Assets")).Select(Path.GetFileName));
				run.NoExceptions();
			}
		}

		[Fact]
		public void NewerMastersAreDownloadedAndStopAtThePlaceholderKey()
		{
			// "server masters 2" has the server offer master version 2 before LoadMaster is
			// started.
			using (PlayerRun run = new PlayerRun().Play("server masters 2", "wait 8", "send LoadMaster OnStart", "wait 5"))
			{
				Assert.True(run.Has("[Popup] UpdateMasterWindow (LoadMaster(Clone))"));
				Assert.Contains(run.Log, l => l.Contains("GET http://cache.app.example/masters/masters_2 ") && l.EndsWith("-> 200"));
				// The key's FormatException on the ThreadManager's thread is logged and ends the load there:
				// the masters are not taken as updated, and the app goes on to quit.
				Assert.True(run.Has("[Exception] System.FormatException"));
				// The load ended at the exception, so the title scene is never reached.
				Assert.False(run.Has("[Scene] GotoTitle"));
				Assert.True(run.Has("[Player] quit"));
			}
		}

		[Fact]
		public void AJapaneseUserWatchesARewardVideoForGemsAndThenSeesAnInterstitial()
		{
			// The sign-up script with country choice 3 in place of 1, the user this test's reward
			// video needs.
			string[] signUp = Scripts.SignUp.Select(l => l.Replace("OnValueChangedCountry 1", "OnValueChangedCountry 3")).ToArray();
			using (PlayerRun run = new PlayerRun().Play(signUp.Concat(Scripts.Popups).Concat(new[] {
				"tap Alertbox/yesButton", "wait 3", "dump", "tap AdRewardWindow/okButton", "wait 1",
				"send AdRewardWindow FinishedCloseAnimation", "wait 2", "dump" }).ToArray()))
			{
				Assert.True(run.Has("[Ads] reward video"));
				Assert.Contains(run.Log, l => l.Contains("/api/advertisements/responded.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("AdRewardWindow(Clone)/gemText \"1\""));
				// The last header gem text must read 11 after the reward window showed 1.
				Assert.EndsWith("\"11\"", run.Log.Last(l => l.Contains("CommonHeader(Clone)/gemText")));
				run.NoExceptions();

				run.Play("wait 8", "send TitleScene OnGameStart", "wait 15");
				Assert.True(run.Has("[Ads] interstitial"));
				// The responded call from the first Play is not counted here, because an
				// interstitial sends no reward answer.
				Assert.False(run.Has("/api/advertisements/responded.mpac"));
				run.NoExceptions();
			}
		}

		[Fact]
		public void AFailedRequestIsRetriedAndMaintenanceUpdateAndClosingAreShown()
		{
			// The sign-up, with the server off at the start and in maintenance when the profile is sent.
			using (PlayerRun run = new PlayerRun().Play(new[] { "server off", "wait 8", "server on", "send Retry OnRetry", "wait 2" }
				.Concat(Scripts.SignUp[1..9]).Append("server maintenance 30").Concat(Scripts.SignUp[9..12]).Concat(new[] { "wait 2",
				"server open", "server update 2.0", "send MaintenanceWindow OnBackTitle", "wait 8",
				"send ForceBinaryUpdateWindow OnClose", "wait 1", "send ForceBinaryUpdateWindow FinishedCloseAnimation", "wait 1" }).ToArray()))
			{
				// Environment calls in order: the first fails while the server is off, the second
				// succeeds after the retry, and the third gets 400 once the server demands version
				// 2.0.
				List<string> environments = run.Log.Where(l => l.Contains("/api/registration/environments.mpac")).ToList();
				Assert.Contains("Cannot connect", environments[0]);
				Assert.True(run.Has("[Popup] RetryWindow"));
				Assert.EndsWith("-> 200", environments[1]);
				Assert.Contains(run.Log, l => l.Contains("/api/registration.mpac") && l.EndsWith("-> 503"));
				Assert.True(run.Has("[Popup] MaintenanceWindow"));
				Assert.EndsWith("-> 400", environments[2]);
				Assert.True(run.Has("[Popup] CommonAlertWindow (ForceBinaryUpdateWindow(Clone))"));
				Assert.True(run.Has("[Application] OpenURL market://"));
				run.NoExceptions();

				// Closing the application on the server makes the environments call answer 400
				// again, this time with the beta-test window.
				run.Play("server close", "wait 8");
				Assert.Contains(run.Log, l => l.Contains("/api/registration/environments.mpac") && l.EndsWith("-> 400"));
				Assert.True(run.Has("[Popup] (BetatestWindow(Clone))"));
				run.NoExceptions();
			}
		}

		static void ParseResponseHeader(params string[] nameValues)
		{
			// The names are case-insensitive, so "X-APP-MASTER-VERSION" and "X-App-Time" match
			// however the proxy spells them. The arguments come as name, value pairs; an odd count
			// throws when reading the missing value.
			Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < nameValues.Length; i += 2) headers[nameValues[i]] = nameValues[i + 1];
			// The parser is non-public and static, so reflection finds it and invokes it with a
			// null target.
			typeof(BaseProxy).GetMethod("ParseResponseHeader", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { headers });
		}

		[Fact]
		public void ResponseHeadersSetTheNoticesTheMasterOrderTheAssetListAndTheServerTime()
		{
			// An error code is the application's state, and nothing else of that answer is read.
			ParseResponseHeader("X-App-Error-Code", "1192", "X-App-Force-Maintenance", "1700000000", "X-APP-MASTER-VERSION", "9");
			Assert.True(BaseProxy.IsForceMaintenance());
			Assert.Equal(1700000000, BaseProxy.GetForceMaintenanceFinishTime());
			// The master version in the same answer is ignored because an error code was present.
			Assert.False(BaseProxy.ExistUpdatedMasterVersionOrder());
			ParseResponseHeader("X-App-Error-Code", "1193");
			ParseResponseHeader("X-App-Error-Code", "1196");
			// Flags accumulate across answers: 1193 and 1196 are both still set until
			// InitNoticeFlags clears them.
			Assert.True(BaseProxy.IsForceBinaryUpdate() && BaseProxy.IsClosedApplication());
			BaseProxy.InitNoticeFlags();
			ParseResponseHeader("X-App-Error-Code", "1001");
			Assert.False(BaseProxy.IsForceMaintenance() || BaseProxy.IsForceBinaryUpdate() || BaseProxy.IsClosedApplication());

			// A master version other than the saved one orders an update, held back while one loads.
			ParseResponseHeader("X-APP-MASTER-VERSION", "9", "X-App-Time", "1700000123");
			Assert.True(BaseProxy.ExistUpdatedMasterVersionOrder());
			Assert.Equal("9", BaseProxy.GetNextMasterVersion());
			Assert.Equal("1700000123", GamePrefs.GetString(BaseProxy.X_APP_TIME));
			// While masters load, the pending order is hidden. UpdatedMasters then saves 9, so a
			// later answer that carries 9 orders nothing.
			BaseProxy.StartLoadingMasters();
			Assert.False(BaseProxy.ExistUpdatedMasterVersionOrder());
			BaseProxy.UpdatedMasters();
			Assert.Equal("9", BaseProxy.GetMasterVersion());
			ParseResponseHeader("X-APP-MASTER-VERSION", "9");
			Assert.False(BaseProxy.ExistUpdatedMasterVersionOrder());

			// A new asset version drops the bundle list, so the next download asks for it again.
			DownloadProxy.s_assetbundles.Add(new DownloadProxy.TargetAssetBundleInfo("home_pack", 1, "0", ""));
			ParseResponseHeader("X-APP-ASSET-VERSION", "3");
			// Any new asset version clears the static bundle list, even an entry added by hand.
			Assert.Empty(DownloadProxy.s_assetbundles);
		}

	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>The game as a user starts it: the Player (with its server stand-in) in its own process,
	/// fed typed commands; the result is its log.</summary>
	public sealed class PlayerRun : IDisposable
	{
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-player-" + Guid.NewGuid().ToString("N"));
		public List<string> Log = new List<string>();
		/// <summary>How long one Play may run (a stage plays its whole time limit).</summary>
		public int TimeoutMs = 120000;

		/// <summary>Runs the Player on this run's data folder with the commands; "quit" ends it.</summary>
		public PlayerRun Play(params string[] commands)
		{
			string script = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllLines(script, commands.Concat(new[] { "quit" }));
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", DataPath, "--script", script, "--fps", "60" })
				start.ArgumentList.Add(arg);
			using (Process p = Process.Start(start))
			{
				System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
				bool exited = p.WaitForExit(TimeoutMs);
				if (!exited) p.Kill(true);
				Log = output.Result.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
				Assert.True(exited, "the Player did not end within " + TimeoutMs + " ms; its log ends with: " + string.Join(" | ", Log.Skip(Math.Max(0, Log.Count - 8))));
			}
			File.Delete(script);
			return this;
		}

		public bool Has(string text) { return Log.Any(l => l.Contains(text)); }
		public int Count(string text) { return Log.Count(l => l.Contains(text)); }
		/// <summary>The server stand-in's state as the Player saved it (JSON).</summary>
		public string ServerState() { return File.ReadAllText(Path.Combine(DataPath, "server-state.json")); }
		public void NoExceptions() { Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); }

		public void Dispose() { try { Directory.Delete(DataPath, true); } catch (Exception) { } }
	}

	/// <summary>Commands that many jobs start with: the README's sign-up, then home to shop 2's level 1.</summary>
	public static class Scripts
	{
		public static readonly string[] SignUp =
		{
			"wait 8", "send TitleScene OnGameStart", "wait 1",
			"send LanguageChangeWindow OnSelectedButton", "send LanguageChangeWindow FinishedCloseAnimation", "wait 1",
			"send EndUserLicense Agree", "send EndUserLicense FinishedCloseAnimation", "wait 1",
			"send Profile OnNameValueChanged Alice", "send Profile OnValueChangedCountry 1", "send Profile OnPushOkButton", "wait 15",
		};

		// The home's first popups of a day: the bingo, then today's login bonus.
		public static readonly string[] Popups =
		{
			"tap BingoWindow/closeButton", "wait 1", "send BingoWindow FinishedCloseAnimation", "wait 2",
			"send TodayLoginBonus OnClose", "wait 1", "send TodayLoginBonus FinishedCloseAnimation", "wait 3",
		};

		// The home's tutorial, after its first popups.
		public static readonly string[] Tutorial = { "tap CommonTutorialWindow/dummyButton", "wait 2", "tap CommonTutorialWindow/dummyButton", "wait 2" };

		// The home's first popups, its tutorial, shop 2's level select, level 1 and its ranking's play button.
		public static readonly string[] ToTheStage = Popups.Concat(Tutorial).Concat(new[]
		{
			"tap Shop_02_01", "wait 3", "send SelectLevelWindow FinishedOpenAnimation", "wait 1",
			"send levelButtonPrefab#0 OnSelected", "wait 2",
			"send NewFriendRanking FinishedOpenAnimation", "send NewFriendRanking OnPlay", "wait 0.5", "dump", "wait 12",
		}).ToArray();
	}
}

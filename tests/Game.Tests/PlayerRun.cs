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
				Log = p.StandardOutput.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToList();
				Assert.True(p.WaitForExit(TimeoutMs));
			}
			File.Delete(script);
			return this;
		}

		public bool Has(string text) { return Log.Any(l => l.Contains(text)); }
		public int Count(string text) { return Log.Count(l => l.Contains(text)); }
		public void NoExceptions() { Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); }

		public void Dispose() { try { Directory.Delete(DataPath, true); } catch (Exception) { } }
	}
}

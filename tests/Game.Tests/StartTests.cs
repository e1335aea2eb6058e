/*
 * Plays scripts from a fresh install with PlayerRun and checks its log for scenes, API calls and
 * dumped UI text. Start-up alone reaches the title and the name popup. Sign-up is then tried with
 * a refused name and a second one.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>Start-up to the title screen, and sign-up.</summary>
	public class StartTests
	{
		[Fact]
		public void StartUpReachesTheTitleWithTheMastersAndTheServersEnvironment()
		{
			using (PlayerRun run = new PlayerRun().Play("wait 8", "dump"))
			{
				Assert.True(run.Has("[Scene] Title"));
				Assert.True(run.Has("/api/registration/environments.mpac (via 127.0.0.1"));
				Assert.True(run.Has("TitleScene/version \"Version : 1.0.0\""));
				Assert.True(run.Has("<popup InputName>"));
				run.NoExceptions();
			}
		}

		[Fact]
		public void ARefusedNameIsToldAndAnotherSignsUpAndGoesHomeWithItsTag()
		{
			using (PlayerRun run = new PlayerRun())
			{
				// Keeps the first nine sign-up steps, then enters a refused name, closes the alert
				// and enters another.
				run.Play(Scripts.SignUp.Take(9).Concat(new[] {
					"send Profile OnNameValueChanged Site Admin", "send Profile OnPushOkButton", "wait 2", "dump",
					"tap Alertbox/okButton", "send Profile OnNameValueChanged Alice", "send Profile OnPushOkButton", "wait 8" }).ToArray());
				// Both names reach registration, so the refusal comes from the server and two
				// calls are logged.
				Assert.Equal(2, run.Count("/api/registration.mpac"));
				Assert.True(run.Has("<popup AlertBox>"));
				Assert.True(run.Has("[Scene] GotoHome"));

				run.Play("wait 8", "dump");
				// On the next start the title shows the UUID as upper-case letters and digits.
				Assert.Matches("TitleScene/uuid \"ID : [0-9A-Z]+\"", string.Join("\n", run.Log));
			}
		}
	}
}

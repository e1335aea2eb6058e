/*
 * Drives scene loading and delayed calls frame by frame through the base class's Run, which ticks
 * until a condition holds or a time runs out and reports whether it held.
 * SceneManager.sceneBuilder is swapped for a recorder, so the test sees which scenes are actually
 * built and when.
 */
using System.Collections.Generic;
using Game.Lib;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>What runs over frames: scene loads through LoadLevelManager, MyMonoBehaviour's waits.</summary>
	public class FrameTests : OnPhone
	{
		[Fact]
		public void ASceneLoadWaitsForTheCallerOnlyWhenItAsksToBeCalled()
		{
			List<string> built = new List<string>();
			SceneManager.sceneBuilder = name => built.Add(name);
			LoadLevelManager manager = new GameObject("Start").AddComponent<LoadLevelManager>();
			GameObject leftBehind = new GameObject("splash");

			AsyncOperation ready = null;
			// The callback gets the operation before activation. The test expects progress to stop
			// at 0.9 and nothing to be built until allowSceneActivation is set, even after a
			// further 0.2 seconds.
			manager.LoadLevelAsync("Title", op => ready = op);
			Assert.True(Run(() => ready != null));
			Assert.Equal(0.9f, ready.progress);
			Run(() => false, 0.2f);
			Assert.Empty(built);

			ready.allowSceneActivation = true;
			Assert.True(Run(() => ready.isDone));
			Assert.Equal(new[] { "Title" }, built);
			// The object made before the load is gone after it, while the manager survives the
			// scene change.
			Assert.True(leftBehind == null);
			Assert.True(manager != null);

			manager.LoadLevelAsync("GotoHome");
			Assert.True(Run(() => SceneManager.GetActiveScene().name == "GotoHome"));

			// The "Start" scene loaded again brings a second manager, which gives way.
			LoadLevelManager second = new GameObject("Start").AddComponent<LoadLevelManager>();
			// One tick is enough for the duplicate manager to be destroyed, and GetInstance still
			// returns the first.
			Engine.Tick();
			Assert.True(second == null);
			Assert.Same(manager, LoadLevelManager.GetInstance);
		}

		[Fact]
		public void DelayAndRunWaitsItsTimeTheCookingClockAndAnActiveObject()
		{
			Probe probe = Probe.Make();
			float start = Time.time, ranAt = -1f;
			Assert.True(probe.Delay(0.3f, () => ranAt = Time.time));
			Assert.True(Run(() => ranAt >= 0f));
			Assert.InRange(ranAt - start, 0.3f, 1f);

			bool cooked = false;
			GameUtils.StopCookingTime();
			try
			{
				// The third argument ties the delay to the cooking clock. While that clock is
				// stopped, 0.05 seconds never pass, so the call only fires after RunCookingTime
				// restarts it.
				probe.Delay(0.05f, () => cooked = true, true);
				Run(() => cooked, 0.3f);
				Assert.False(cooked);
			}
			finally
			{
				GameUtils.RunCookingTime();
			}
			Assert.True(Run(() => cooked));

			probe.gameObject.SetActive(false);
			bool ran = false;
			// On an inactive object Delay returns false and drops the action rather than queuing
			// it, so the action still has not run after reactivation.
			Assert.False(probe.Delay(0f, () => ran = true));
			probe.gameObject.SetActive(true);
			Run(() => ran, 0.2f);
			Assert.False(ran);
		}
	}
}

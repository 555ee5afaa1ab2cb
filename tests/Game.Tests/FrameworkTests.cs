/*
 * Three tests that drive game classes through the engine test harness: a FadeManager that has
 * hidden its own object, a timer list changed by a stop callback while it is being run, and an
 * update schedule checked against the server clock. Each test builds only what it needs and
 * asserts the result after a fixed number of runs or calls.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The framework rules the jobs rest on, through the game's own users of them.</summary>
	public class FrameworkTests : EngineTest
	{
		[Fact]
		public void AFadeManagerThatHidItsOwnObjectIsStillTheInstanceAndStillFades()
		{
			FadeManager fade = new GameObject("FadeCanvas").AddComponent<FadeManager>();
			// After two frames the component has turned its own GameObject off, so the asserts
			// below show that the singleton lookup still finds an inactive instance.
			Engine.Run(2);
			Assert.False(fade.gameObject.activeSelf);
			Assert.True(FadeManager.IsExist);
			Assert.Same(fade, FadeManager.GetInstance());

			bool faded = false;
			FadeManager.GetInstance().FadeIn(1f, () => faded = true);
			// This is checked right after FadeIn returns, with no frame run in between, so the
			// callback must be called within that call even though the object is inactive.
			Assert.True(faded);
		}

		[Fact]
		public void ATimerTakenOffTheListByAnotherMidRunIsNotRunThenOrAfter()
		{
			new GameObject("System").AddComponent<TimerSetting>();
			SimpleTimer first = new SimpleTimer();
			SimpleTimer second = new SimpleTimer();
			int secondUpdates = 0;
			second.OnUpdateEvent = t => secondUpdates++;
			// The first timer has a zero length, so it stops on the first Execute, and its stop
			// callback takes the second timer off the list during that same pass.
			first.OnStopEvent = () => TimerSetting.RemoveTimer(second);
			first.Play(0f);
			second.Play(10f);

			TimerSetting.GetInstance().Execute(1f);
			TimerSetting.GetInstance().Execute(2f);

			Assert.False(first.IsPlaying);
			// A count of zero shows that the removed timer is skipped for the rest of the first
			// pass and is not run in the second one.
			Assert.Equal(0, secondUpdates);
		}

		[Fact]
		public void AnUpdateScheduledInTheServersDateFormatFallsDueByTheServersClock()
		{
			ApiUpdateScheduleMasterData row = new ApiUpdateScheduleMasterData(1, "stage_list", "2017-05-25 20:23:59");
			row.Init();
			Assert.Equal(new System.DateTime(2017, 5, 25, 20, 23, 59), row.api_update_date_dt);
			// One second before the parsed time the row is not yet due, and one second after it
			// the row is due, so due-ness follows the server date and not the machine clock.
			AppServerTimer.Instance.UpdateServerDate(new System.DateTime(2017, 5, 25, 20, 23, 58));
			Assert.False(row.IsPassedUpdateTime());
			AppServerTimer.Instance.UpdateServerDate(new System.DateTime(2017, 5, 25, 20, 24, 0));
			Assert.True(row.IsPassedUpdateTime());
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Stages played through the program, and readers for what the menu scenes build.
/// </summary>
public abstract class MenuPlayTest : PlayTest
{
	/// <summary>
	/// The first saved alarm (a new one if none is saved) is the one that rang: GM keeps it as
	/// lastActivatedAlarmInfo, as a stage opened by a ringing alarm does (the phone's ring itself
	/// is tested with the alarms).
	/// </summary>
	protected void AlarmRang()
	{
		if (GM.db.normalSaveData.alarmInfos.Count == 0)
			AddAlarm();
		GM.Instance.lastActivatedAlarmInfo = GM.db.normalSaveData.alarmInfos[0];
	}

	/// <summary>
	/// One stage: the Game scene, a zombie shot, then the stage cleared (score 1000 or more, grade
	/// a) or lost; it ends on the result scene.
	/// </summary>
	protected void PlayStage(bool clear)
	{
		Do("load Game", "send GameManager Spawn", "tap normalZombie(Clone)", "send GameManager ShootFirearm",
			clear ? "send GameManager clearStage" : "send GameManager failureStage");
	}

	/// <summary>
	/// The result scene's buttons: after a win the next stage is added, after a loss a new session
	/// starts; saved, then back to the mode's main scene.
	/// </summary>
	protected void LeaveResult()
	{
		if (Application.loadedLevelName == "ResultFailure")
			Do("send ResultSetting properStartNewSession");
		else
			Do("send ResultSetting setNextStage", "send ResultSetting properSaveStageData");
		Do("send ResultSetting goToTheProperMain");
	}

	/// <summary>
	/// Sessions played in alarm mode: 'w' a won stage, 'l' a lost one (which ends the session).
	/// </summary>
	protected void PlayStages(string stages)
	{
		AlarmRang();
		foreach (char stage in stages)
		{
			PlayStage(stage == 'w');
			LeaveResult();
		}
	}

	protected static GameObject Active(string name)
	{
		GameObject found = GameObject.Find(name);
		Assert.True(found != null, "no active object " + name);
		return found;
	}

	protected static string Text(GameObject parent, string child) => Child(parent, child).GetComponent<UILabel>().text;

	protected static string Sprite(GameObject parent, string child) => Child(parent, child).GetComponent<UISprite>().spriteName;

	protected static GameObject Child(GameObject parent, string child) => parent.transform.Search(child).gameObject;

	/// <summary>
	/// The children made from prefabs (named NAME(Clone)), in child order.
	/// </summary>
	protected static List<GameObject> Rows(GameObject parent) => parent.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name.Contains("(Clone)")).ToList();

	/// <summary>
	/// What the program logged (Debug goes to standard error) while the steps ran.
	/// </summary>
	protected static string Logged(Action steps)
	{
		TextWriter original = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { steps(); }
		finally { Console.SetError(original); }
		return log.ToString();
	}

	/// <summary>
	/// Frames on the real clock until the condition holds, 10 s at most.
	/// </summary>
	protected void WaitUntil(Func<bool> condition)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!condition() && DateTime.Now < end)
			Do("wait 0.05");
		Assert.True(condition(), "waited 10 s in vain");
	}

	protected static GameObject LoadingClock() => Engine.Objects.SingleOrDefault(g => g.name == "ClockLoadingIndicator(Clone)");
}

public class MenuTests : MenuPlayTest
{
	[Fact]
	public void MainShowsWaveScoreShiftedPrefixesNewMovieIconAndNavigates()
	{
		string fresh = Do("show");
		Assert.Contains("MainSetting/wave = \"0\"", fresh);
		Assert.DoesNotContain("movieNewIcon", fresh);

		PlayStages("w");
		Shows(Do("show"), "scene Main", "MainSetting/wave = \"1\"", "MainSetting/totalScore = \"1000\"", "MainSetting/movieNewIcon = [movieNewIcon]");
		// Prefixes move 30 units left per digit beyond the first: "1" stays, "1000" moves 90.
		Assert.Equal(0f, Active("wavePrefix").transform.localPosition.x);
		Assert.Equal(-90f, Active("totalScorePrefix").transform.localPosition.x);

		foreach ((string message, string scene) in new[] { ("goToHistoryList", "HistoryList"), ("goToVhsList", "VhsList"), ("goToAlarmSetting", "AlarmSetting") })
		{
			Do("send MainSetting " + message);
			Assert.Equal(scene, Application.loadedLevelName);
			Assert.Equal("Main", PlayerPrefs.GetString("prevSceneName"));
			Do("load Main");
		}

		// Once the new movie is seen, Main no longer shows the icon.
		Do("send MainSetting goToVhsList", "send MovieSetting addMovies", "send 00_MovieContent(Clone)@00 OnClick", "load Main");
		Assert.DoesNotContain("movieNewIcon", Do("show"));
	}

	[Fact]
	public void HistoryShowsSummaryAndOneRowPerGradedStage()
	{
		Assert.Contains("historyNothing = \"No history\"", Do("send MainSetting goToHistoryList", "show"));
		Do("send ExitButton OnClick");

		PlayStages("wl");
		string shown = Do("send MainSetting goToHistoryList", "show");
		Shows(shown, "HistorySetting/longestSurvivalCount = \"1\"", "HistorySetting/totalSurvivedDaysCount = \"1\"", "HistorySetting/bulletUsedCount = \"2\"", "HistorySetting/highScoreCount = \"1000\"");
		Assert.DoesNotContain("historyNothing", shown);

		List<GameObject> rows = Rows(Active("HistorySetting"));
		Assert.Equal(2, rows.Count);
		GameObject lost = rows[0], won = rows[1];
		string today = GM.Instance.getRealDate();
		Assert.Equal(new[] { today, "AM", "07", "00", "2", "00:00", "0", "icon_dead" },
			new[] { Text(lost, "date"), Text(lost, "alarmAmPm"), Text(lost, "alarmHour"), Text(lost, "alarmMinute"), Text(lost, "survivalDay"), Text(lost, "playTime"), Text(lost, "killedZombieCount"), Sprite(lost, "grade") });
		Assert.Equal(new[] { "1", "10", "icon_a" }, new[] { Text(won, "survivalDay"), Text(won, "killedZombieCount"), Sprite(won, "grade") });
	}

	// History rules: newest session first, a divider (DeadLine) before each later session whose first
	// stage is graded, ungraded stages skipped; rows 68 units apart, each divider adds 20 of gap
	// and sits 2 above the next row. Stages: 'w' won, 'l' lost (a loss ends the session), '2' lost
	// with the new-session button pressed twice, which leaves a session with only an ungraded stage.
	[Theory]
	[InlineData("wlw", "a1 | dead2 a1")]
	[InlineData("llw", "a1 | dead1 | dead1")]
	[InlineData("2w", "a1 | dead1")]
	public void HistoryOrdersSessionsNewestFirstWithDividers(string stages, string expected)
	{
		AlarmRang();
		foreach (char stage in stages)
		{
			if (stage == '2')
			{
				PlayStage(false);
				Do("send ResultSetting properStartNewSession", "send ResultSetting properStartNewSession", "send ResultSetting goToTheProperMain");
			}
			else
			{
				PlayStage(stage == 'w');
				LeaveResult();
			}
		}
		Do("send MainSetting goToHistoryList");

		List<string> shown = new List<string>();
		int index = 0, dividers = 0;
		foreach (GameObject row in Rows(Active("HistorySetting")))
		{
			float y = row.transform.localPosition.y;
			if (row.name == "DeadLine(Clone)")
			{
				Assert.Equal(-index * 68 - dividers * 20 + 2, y);
				dividers++;
				shown.Add("|");
				continue;
			}
			Assert.Equal("HistoryItem(Clone)", row.name);
			Assert.Equal(-index * 68 - dividers * 20, y);
			index++;
			shown.Add(Sprite(row, "grade").Substring("icon_".Length) + Text(row, "survivalDay"));
		}
		Assert.Equal(expected, string.Join(" ", shown));
	}

	[Fact]
	public void MoviesListNewestFirstAndOpenDescriptionAndPlayUrl()
	{
		Assert.Contains("MovieSetting/movieNothing = \"No movie\"", Do("send MainSetting goToVhsList", "send MovieSetting addMovies", "show"));
		Do("send ExitButton OnClick");

		PlayStages("ww");
		string list = Do("send MainSetting goToVhsList", "send MovieSetting addMovies", "show");
		Assert.DoesNotContain("movieNothing", list);
		Assert.Equal(new[] { "00_MovieContent(Clone)@01", "01_MovieContent(Clone)@00" }, Rows(Active("grid")).Select(g => g.name));
		string newest = "MovieSetting/grid/00_MovieContent(Clone)@01/";
		Shows(list, "MovieSetting/vhsCount = \"2/9\"", newest + "title = \"Movie 1\"", newest + "unlockDate = \"" + GM.Instance.getRealDate() + "\"",
			newest + "newIcon = [newIcon]", newest + "background = [box_new_vhs]", "MovieSetting/grid/01_MovieContent(Clone)@00/title = \"Movie 0\"");

		Shows(Do("send 01_MovieContent(Clone)@00 OnClick", "show"), "scene VhsDescription", "MovieSetting/title = \"Movie 0\"", "MovieSetting/detailTitle = \"Movie 0\"",
			"MovieSetting/director = \"Director 0\"", "MovieSetting/actor = \"Actor 0\"", "MovieSetting/description = \"Description of movie 0\"", "MovieSetting/poster = [MOV_001]");
		Assert.False(GM.Instance.getMovieUnlockInfo(0).isNew);

		Assert.Contains("phone url https://www.youtube.com/watch?v=movie00", Do("send MovieSetting playYoutube", "show"));

		// The seen movie is no longer new; the other one still is.
		string again = Do("send ExitButton OnClick", "send MovieSetting addMovies", "show");
		Shows(again, "01_MovieContent(Clone)@00/background = [box_clock]", "00_MovieContent(Clone)@01/newIcon = [newIcon]");
		Assert.DoesNotContain("01_MovieContent(Clone)@00/newIcon", again);
	}

	// Movie list rule: poster index skips 7, so unlock 7 and up use the poster one further on.
	[Theory]
	[InlineData(6, "MOV_007")]
	[InlineData(7, "MOV_009")]
	public void MoviePosterSkipsIndexSeven(int index, string sprite)
	{
		for (int i = 0; i <= index; i++)
			GM.Instance.unlockMovie();
		string row = "00_MovieContent(Clone)@" + index.ToString("D2");
		Assert.Contains("MovieSetting/grid/" + row + "/poster = [" + sprite + "]", Do("send MainSetting goToVhsList", "send MovieSetting addMovies", "show"));
		Assert.Equal("MoviePosters0", Child(Active(row), "poster").GetComponent<UISprite>().atlas.name);

		Shows(Do("send " + row + " OnClick", "show"), "MovieSetting/title = \"Movie " + index + "\"", "MovieSetting/poster = [" + sprite + "]");
	}

	[Fact]
	public void StoriesShowCountsAndTheStoryRows()
	{
		PlayStages("ww");
		Shows(Do("load Story", "show"), "StorySetting/unlockedStoriesCount = \"2\"", "StorySetting/totalStoriesCount = \"5\"");

		List<GameObject> rows = Rows(Active("StorySetting"));
		Assert.Equal(5, rows.Count);
		foreach (GameObject row in rows)
		{
			Assert.Equal("테스트챕터", Text(row, "Chapter"));
			Assert.Equal("테스트", Text(row, "Title"));
			Assert.Equal("2013/9/9", Text(row, "AcquireDate"));
			Assert.True(Child(row, "NewMark").activeSelf);
		}
	}

	[Fact]
	public void LionellPlaysRandomThenStandInMainAndSuccessLoopAfterAClear()
	{
		SkeletonAnimation lionell = Active("Lionell").GetComponent<SkeletonAnimation>();
		Assert.Contains(lionell.animationName, new[] { "stand", "success", "wave" });
		// The longest animation lasts 2 s; then stand loops for 5 to 9 of its lengths.
		Do("wait 2.3");
		Assert.Equal("stand", lionell.animationName);
		Assert.True(lionell.loop);

		AlarmRang();
		PlayStage(true);
		Assert.Equal("ResultSuccess", Application.loadedLevelName);
		SkeletonAnimation success = Active("Lionell").GetComponent<SkeletonAnimation>();
		Assert.Equal("success", success.animationName);
		// Success lasts 1.5 s plus 0.5 to 2 s, stand 1 s; then the loop plays success again.
		Do("wait 4.6");
		Assert.Equal("success", success.animationName);
	}

	[Fact]
	public void LoadingIndicatorShowsTurnsAndHides()
	{
		Assert.Null(LoadingClock());
		GM.Instance.showLoading(true);
		Do("wait 0.1");
		GameObject clock = LoadingClock();
		Assert.True(clock.activeInHierarchy);
		Assert.Contains("ClockLoadingIndicator(Clone)/MinuteHands = []", Do("show"));
		Quaternion before = Child(clock, "MinuteHands").transform.rotation;
		Do("wait 0.15");
		Assert.NotEqual(before, Child(clock, "MinuteHands").transform.rotation);

		GM.Instance.showLoading(false);
		Assert.False(clock.activeSelf);
		Assert.DoesNotContain("ClockLoadingIndicator", Do("show"));

		// Shown again, the same indicator comes back.
		GM.Instance.showLoading(true);
		Assert.Same(clock, LoadingClock());
		Assert.True(clock.activeSelf);
	}

	[Fact]
	public void HistoryRowsBelowTheScrollViewHideTheirContent()
	{
		PlayStages("wwwwwwww");
		Do("send MainSetting goToHistoryList");
		List<GameObject> rows = Rows(Active("HistorySetting"));
		Assert.Equal(8, rows.Count);
		// The clip range spans y 50 to -450: row 6 (y -408) is inside, row 7 (y -476) below it.
		for (int i = 0; i < 8; i++)
		{
			Assert.Equal(i < 7, Child(rows[i], "content").activeSelf);
			Assert.True(Child(rows[i], "background").activeSelf);
		}
		string shown = Do("show");
		Assert.Equal(7, shown.Split('\n').Count(line => line.Contains("/content/grade = [icon_a]")));
	}

	[Fact]
	public void SavedAlarmsSessionsAndMoviesAreShownAfterARestart()
	{
		PlayStages("wlw");
		Do("send MainSetting goToVhsList", "send MovieSetting addMovies", "send 01_MovieContent(Clone)@00 OnClick", "load Main");
		string main = Saved(Do("show"));
		string history = Saved(Do("send MainSetting goToHistoryList", "show"));
		string movies = Saved(Do("load Main", "send MainSetting goToVhsList", "send MovieSetting addMovies", "show"));
		Assert.Contains("0_AlarmItem(Clone)/hour = \"07\"", main);
		Assert.Contains("MainSetting/wave = \"1\"", main);
		Assert.Equal(2, history.Split('\n').Count(line => line.EndsWith("/grade = [icon_a]")));
		Assert.Contains("01_MovieContent(Clone)@00/background = [box_clock]", movies);
		Assert.Contains("00_MovieContent(Clone)@01/background = [box_new_vhs]", movies);

		Restart();
		Assert.Equal(main, Saved(Do("show")));
		Assert.Equal(history, Saved(Do("send MainSetting goToHistoryList", "show")));
		Assert.Equal(movies, Saved(Do("load Main", "send MainSetting goToVhsList", "send MovieSetting addMovies", "show")));
	}

	/// <summary>
	/// The shown lines that come from saved data (not the clock's countdown or the phone's table).
	/// </summary>
	static string Saved(string shown) => string.Join("\n", shown.Split('\n').Where(line => !line.StartsWith("SetRemainTime/") && !line.StartsWith("GameBackground(Clone)/") && !line.StartsWith("phone ") && !line.StartsWith("event ")));
}

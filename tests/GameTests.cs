/*
 * Exercises the Game, Tutorial and result scenes end to end. Each test sets save data first
 * (surviveDays, a due alarm, isSurvival), because the stage reads it when "load Game" runs. It
 * then drives play with Do command strings, direct SendMessage calls, taps and Engine.Step frames.
 * Results are read back from the GameManager's FSM variables, GM's statistics and save data, and
 * the text that "show" prints. Script exceptions are logged rather than thrown, so every test ends
 * by searching the captured error stream for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using ZombieAlarm;

/// <summary>
/// The game: a stage started by a rung alarm or by `load`, driven with the host's
/// actions and the graphs' messages, read back from `show`, the FSM variables and the save data.
/// </summary>
public class GameTests : PlayTest
{
	/// <summary>
	/// Holds everything written to the error stream during one test; AssertNoScriptErrors reads it.
	/// </summary>
	readonly StringWriter log = new StringWriter();

	public GameTests()
	{
		// Console.SetError swaps the process-wide writer, so errors logged by scripts during this
		// test land in log.
		Console.SetError(log);
	}

	/// <summary>
	/// These accessors run their lookup on every read, so after a scene load they find the new
	/// scene's objects; a cached reference would still point at the unloaded ones.
	/// </summary>
	static GM G => GM.Instance;
	static StageStatistics Stats => G.stageSaveData.stageStatistics;
	static SetStage Stage => GameObject.Find("GameManager").GetComponent<SetStage>();
	/// <summary>
	/// Reads the PlayMaker variables of the object with that name; throws if no such object exists.
	/// </summary>
	static FsmVariables Vars(string name) => GameObject.Find(name).GetComponent<PlayMakerFSM>().FsmVariables;
	static FsmVariables GameVars => Vars("GameManager");
	/// <summary>
	/// True when any object with the name is active in the hierarchy, so a hidden copy or one under
	/// an inactive parent does not count.
	/// </summary>
	static bool Active(string name) => Engine.Objects.Any(g => g.name == name && g.activeInHierarchy);
	/// <summary>
	/// Every object carrying a ZombieAction, queried again on each read so destroyed zombies drop
	/// out.
	/// </summary>
	static List<GameObject> Zombies => Engine.Objects.Where(g => g.GetComponent<ZombieAction>() != null).ToList();

	/// <summary>
	/// A saved alarm whose time has come opens Game (what startGame does), so the stage can end.
	/// </summary>
	void RungAlarmGame(int day = 0, int snoozeCount = 0)
	{
		AddAlarm();
		// Index 0 is the alarm AddAlarm just stored, on the assumption that the save data held no
		// earlier one.
		AlarmInfo alarm = GM.db.normalSaveData.alarmInfos[0];
		alarm.setAlarmTime.snoozeCount = snoozeCount;
		// A time one second in the past makes the alarm due, so loading Game treats it as the
		// alarm that rang.
		alarm.normalAlarmTime = DateTime.UtcNow.AddSeconds(-1);
		// surviveDays picks the stage: day 2 loads gameData.stages[2].
		G.stageSaveData.surviveDays = day;
		Do("load Game");
		// Same checks identity, so the game must hold the saved alarm object itself.
		Assert.Same(alarm, G.lastActivatedAlarmInfo);
	}

	/// <summary>The graph's message sent n times, then a frame.</summary>
	static void Send(string target, string method, int n = 1)
	{
		// SendMessage runs the handler at once; the single Step afterwards lets anything queued
		// for the next frame happen before the caller checks state. With n = 0 it only steps.
		for (int i = 0; i < n; i++)
			GameObject.Find(target).SendMessage(method);
		Engine.Step();
	}

	/// <summary>A touch over the object, and the frame that handles it.</summary>
	static void Tap(string name)
	{
		// The touch lands on the object's pivot on screen, so any other collider covering that
		// point can take the hit instead.
		Engine.Press(Camera.main.WorldToScreenPoint(GameObject.Find(name).transform.position));
		Engine.Step();
	}

	void AssertNoScriptErrors()
	{
		// Only a logged line containing "Exception in" fails this; other error output passes.
		Assert.DoesNotContain("Exception in", log.ToString());
	}

	/// <summary>
	/// Day 0 holds 10 zombies and day 2 holds 15.
	/// </summary>
	[Theory]
	[InlineData(0, 10)]
	[InlineData(2, 15)]
	public void StageSetsTheGraphAndSpawnsItsPool(int day, int count)
	{
		G.stageSaveData.surviveDays = day;
		Do("load Game");
		StageGameData data = G.gameData.stages[day];
		Assert.Equal(count, GameVars.GetFsmInt("stageZombieCount").Value);
		// Before any booster, every stage starts with a full wall of 1000 and the pistol: type 0,
		// attack power -10.
		Assert.Equal(1000, GameVars.GetFsmInt("wallEnergy").Value);
		Assert.Equal(-10, GameVars.GetFsmInt("firearmAttackPower").Value);
		Assert.Equal(0, GameVars.GetFsmInt("firearmType").Value);
		// The order matters: index t is both the gameData.zombies entry and the ZombieAction.type
		// value, and the name is the prefix of the FSM variables and of the clone names.
		string[] kinds = { "normal", "helmet", "butcher", "dog", "swaz", "shepherd", "boss", "foo", "bar" };
		for (int t = 0; t < kinds.Length; t++)
		{
			ZombieData z = G.gameData.zombies[t];
			Assert.Equal(z.hp, GameVars.GetFsmInt(kinds[t] + "ZombieHP").Value);
			Assert.Equal(z.minSpeed, GameVars.GetFsmInt(kinds[t] + "ZombieMinSpeed").Value);
			Assert.Equal(z.maxSpeed, GameVars.GetFsmInt(kinds[t] + "ZombieMaxSpeed").Value);
			Assert.Equal(z.attackPower, GameVars.GetFsmInt(kinds[t] + "ZombieAttackPower").Value);
		}
		Assert.Equal(data.boosterType, G.booster.firearmType);
		// Loading only sets the graph; no zombie exists until Spawn.
		Assert.Empty(Zombies);

		Do("send GameManager Spawn");
		List<GameObject> zombies = Zombies;
		Assert.Equal(count, zombies.Count);
		// The per-type counts in the same order as kinds, so perType[t] pairs with type t.
		int[] perType = { data.normalZombieCount, data.helmetZombieCount, data.butcherZombieCount, data.dogZombieCount, data.swazZombieCount, data.shepherdZombieCount, data.bossZombieCount, data.fooZombieCount, data.barZombieCount };
		for (int t = 0; t < kinds.Length; t++)
		{
			Assert.Equal(perType[t], zombies.Count(z => z.GetComponent<ZombieAction>().type == t));
			Assert.Equal(perType[t], zombies.Count(z => z.name == kinds[t] + "Zombie(Clone)"));
		}
		// The five lane heights a zombie's y must take.
		int[] lanes = { 90, -10, -110, -210, -310 };
		// insideSpawnRatio is in tenths of the stage count, and Math.Round rounds halves to even:
		// 15 × 3 / 10 = 4.5 gives 4, while 15 × 5 / 10 = 7.5 gives 8.
		int inside = (int)Math.Round(data.stageZombieCount * data.insideSpawnRatio / 10.0);
		foreach (GameObject z in zombies)
		{
			Vector3 p = z.transform.position;
			Vector3 target = z.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("targetPosition").Value;
			// A boss (type 6) ignores the lanes and always starts and heads for fixed points.
			if (z.GetComponent<ZombieAction>().type == 6)
			{
				Assert.Equal(new Vector3(60, -250, -250), p);
				Assert.Equal(new Vector3(-500, -250, -250), target);
				continue;
			}
			Assert.Contains((int)p.y, lanes);
			// z is the lane's y plus an offset from 0 to count − 1. With count 10, a zombie at y
			// -110 has z from -110 to -101.
			Assert.InRange(p.z - p.y, 0, count - 1);
			Assert.InRange(p.x, -380, 800);
			// Dogs and shepherds keep their own graph's target.
			bool ownTarget = z.GetComponent<ZombieAction>().type is 3 or 5;
			// Every other zombie walks left to x -450 at its own height and depth.
			Assert.Equal(ownTarget ? Vector3.zero : new Vector3(-450, p.y, p.z), target);
		}
		// The first insideSpawnCount pool entries start on screen (x below 650), the rest past the
		// right edge; a boss stands at x 60 wherever its entry is.
		int onScreen = zombies.Count(z => z.transform.position.x < 650 && z.GetComponent<ZombieAction>().type != 6);
		// A boss entry inside the first insideSpawnCount does not appear on screen here, so the
		// count can fall short by up to bossZombieCount. For example, inside 3 with one boss among
		// them gives 2.
		Assert.InRange(onScreen, inside - data.bossZombieCount, inside);
		AssertNoScriptErrors();
	}

	[Fact]
	public void ShotsHitZombiesUiAndBackground()
	{
		// Do runs its commands in order; Spawn follows the load.
		Do("load Game", "send GameManager Spawn");

		// A zombie: its graph gets the hit event, and the shot effect plays and destroys itself.
		Tap("normalZombie(Clone)");
		GameObject effect = GameObject.Find("effect(Clone)");
		Assert.Equal("pistol_shot", effect.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		// The effect needs two more frames to finish its clip and destroy itself; comparing with
		// null uses Unity's equality, which is true for a destroyed object.
		Engine.Step();
		Engine.Step();
		Assert.True(effect == null);
		string shown = Do("show");
		// The pattern accepts any zombie kind, because another zombie overlapping the tap point
		// can take the hit.
		Assert.Matches("event [a-z]+Zombie\\(Clone\\) 공격받음", shown);
		// A hit on a zombie is not a background shot.
		Assert.Equal(0, Stats.backgroundShootingCount);

		// The booster icon (a UI collider tagged ngui) gets the click, nothing else.
		Tap("alphaIcon");
		// The extra frame lets the UI deliver its click before show is read.
		Engine.Step();
		shown = Do("show");
		Assert.Contains("event alphaIcon OnClick", shown);
		Assert.DoesNotContain("공격받음", shown);

		// The background counts a miss, with the miss effect.
		foreach (GameObject z in Zombies)
			UnityEngine.Object.Destroy(z);
		Engine.Step();
		Tap("Background");
		Assert.Equal("pistol_miss", GameObject.Find("effect(Clone)").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		shown = Do("show");
		Assert.Contains("event Background 공격받음", shown);
		Assert.Equal(1, Stats.backgroundShootingCount);
		Engine.Step();
		Engine.Step();
		Assert.False(Active("effect(Clone)"));

		// The graph counts each shot; the pistol's sound plays.
		Send("GameManager", "ShootFirearm", 3);
		Send("GameManager", "playFirearmSound");
		Assert.Equal(3, Stats.shootingCount);
		Assert.Equal(20, G.currentBullet);
		Assert.Equal("pistol", SoundManager.Played.Last().name);
		AssertNoScriptErrors();
	}

	[Fact]
	public void BoosterFiresItsBulletsThenThePistolComesBack()
	{
		// Stage 0's booster is a shotgun with 20 bullets; before use the icon shows its _d
		// variant.
		Shows(Do("load Game", "show"), "GameUiSetting/firearmIcon = [icon_shotgun_d]", "GameUiSetting/currentBullet = \"20\"",
			"GameUiSetting/alphaIcon = [alphaIcon]", "GameUiSetting/dialog = \"Shotgun booster ready\"");

		// boosterOn switches to the shotgun: type 1, attack power -30, and the hero's shotgun idle
		// clip.
		string shown = Do("send GameUiSetting boosterOn", "show");
		Assert.True(GameVars.GetFsmBool("booster").Value);
		Assert.Equal(1, G.currentFirearm.type);
		Assert.Equal(1, GameVars.GetFsmInt("firearmType").Value);
		Assert.Equal(-30, GameVars.GetFsmInt("firearmAttackPower").Value);
		Assert.Equal("hero_shotgun_idle", GameObject.Find("Hero").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		Shows(shown, "event boosterDialog 다이얼로그 숨김", "GameUiSetting/firearmIcon = [icon_shotgun]");
		// Once used, the booster icon leaves the HUD.
		Assert.DoesNotContain("alphaIcon", shown);

		Send("GameManager", "playFirearmSound");
		Assert.Equal("SG1", SoundManager.Played.Last().name);
		// 19 shots leave 20 − 19 = 1 bullet, and the booster stays on.
		Send("GameManager", "ShootFirearm", 19);
		shown = Do("show");
		Assert.True(GameVars.GetFsmBool("booster").Value);
		Assert.Contains("GameUiSetting/currentBullet = \"1\"", shown);

		// The 20th shot empties it: the pistol, its power and the endless "∞" count come back.
		Send("GameManager", "ShootFirearm");
		shown = Do("show");
		Assert.False(GameVars.GetFsmBool("booster").Value);
		Assert.Equal(0, G.currentFirearm.type);
		Assert.Equal(-10, GameVars.GetFsmInt("firearmAttackPower").Value);
		Assert.Equal("hero_pistol_idle", GameObject.Find("Hero").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		Shows(shown, "GameUiSetting/firearmIcon = [icon_pistol]", "GameUiSetting/currentBullet = \"∞\"");
		// Booster shots count as shots too: 19 + 1 = 20.
		Assert.Equal(20, Stats.shootingCount);

		// No bullets left: the icon's message does nothing.
		Do("send GameUiSetting boosterOn");
		Assert.False(GameVars.GetFsmBool("booster").Value);
		AssertNoScriptErrors();
	}

	[Fact]
	public void BackgroundFollowsTheStageAndItsFilterShowsOutOfTheGame()
	{
		RungAlarmGame();
		// The background object is created only by Spawn, not by the load alone.
		Assert.DoesNotContain("GameBackground", Do("show"));
		foreach (string bg in new[] { "0", "1" })
		{
			// The stage index picks the sprite set: day 1 shows bg_01background, bg_01top and
			// bg_01bottom.
			G.stageSaveData.surviveDays = int.Parse(bg);
			string shown = Do("load Game", "send GameManager Spawn", "show");
			Shows(shown, "GameBackground(Clone)/CenterBackground = [bg_0" + bg + "background]",
				"GameBackground(Clone)/TopBackground = [bg_0" + bg + "top]", "GameBackground(Clone)/BottomBackground = [bg_0" + bg + "bottom]");
			// During play the filter is hidden.
			Assert.DoesNotContain("Filter", shown);
		}
		// A result screen, or snoozing, shows the filter again.
		Do("send GameManager clearStage");
		// The background object is still in show after clearStage loads the result scene, now with
		// its Filter visible.
		Assert.Contains("GameBackground(Clone)/Filter = []", Do("show"));
		Do("load Game", "send GameManager snooze");
		// The filter is looked up among all objects and checked with activeInHierarchy, so a
		// hidden parent would also make this fail.
		Assert.True(Engine.Objects.First(g => g.name == "Filter").activeInHierarchy);
		AssertNoScriptErrors();
	}

	[Fact]
	public void HudShowsClockDayKillsWallAndBooster()
	{
		// Day index 2 is shown as day 3 on the HUD.
		G.stageSaveData.surviveDays = 2;
		// The clock is sampled before and after the load, because the minute can change in
		// between; either reading is accepted.
		DateTime before = DateTime.Now;
		string shown = Do("load Game", "fsm GameManager currentKilledCount 4", "fsm GameManager wallEnergy 250", "show");
		DateTime after = DateTime.Now;
		Func<DateTime, string> clock = t => string.Format("GameUiSetting/amPmLabel = \"{0}\"\nGameUiSetting/currentTime = \"{1:D2}:{2:D2}\"",
			t.Hour < 12 ? "AM" : "PM", (t.Hour + 11) % 12 + 1, t.Minute);
		Assert.True(shown.Contains(clock(before)) || shown.Contains(clock(after)), shown);
		// 4 kills of 15 is 26.67 percent, shown truncated as "26".
		Shows(shown, "GameUiSetting/surviveDays = \"3\"", "GameUiSetting/zombieKillCountPercent = \"26\"");
		// The wall bar is energy over the 1000 full value: 250 / 1000 = 0.25.
		Assert.Equal(0.25f, GameObject.Find("GameUiSetting").GetComponent<GameUiSetting>().wallEnergy.value);
		// Stage 2 has no booster: the pistol with endless bullets, no booster icon.
		Shows(shown, "GameUiSetting/firearmIcon = [icon_pistol]", "GameUiSetting/currentBullet = \"∞\"");
		Assert.DoesNotContain("alphaIcon", shown);
		Assert.DoesNotContain("markIcon", shown);
		// The clock, updated each frame, keeps one waiting coroutine and not one more a frame.
		Func<int> running = () => ((System.Collections.IList)typeof(Engine).GetField("coroutines", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count;
		int waiting = running();
		Do("wait 0.1");
		// The same count after 0.1 s of frames shows the clock does not start a new waiting
		// coroutine each frame.
		Assert.Equal(waiting, running());
		AssertNoScriptErrors();
	}

	/// <summary>
	/// The wall falls: with SetStage's game-over dialog set it shows (the snooze button hides) and
	/// the player gives up from it; with none set the stage fails at once.
	/// </summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ZombiesAtTheWallDrainItUntilTheGameIsOver(bool withDialog)
	{
		RungAlarmGame(day: 2);
		if (!withDialog)
			Stage.gameOverDialog = null;
		// Two reachWall messages from the boss still add its power only once, giving 5; the
		// butcher then brings the total to 7.
		Do("send GameManager Spawn", "send bossZombie(Clone) reachWall", "send bossZombie(Clone) reachWall");
		Assert.Equal(5, SetStage.zombiesAttackPower);
		Do("send butcherZombie(Clone) reachWall");
		Assert.Equal(7, SetStage.zombiesAttackPower);

		// A wall of 40 under 7 per attack cannot last the one second of waiting.
		Do("fsm GameManager currentKilledCount 4", "fsm GameManager wallEnergy 40", "wait 1");
		if (withDialog)
		{
			// Set to 0 once when it falls; the zombies go on draining it behind the dialog.
			Assert.InRange(GameVars.GetFsmInt("wallEnergy").Value, -10000, 0);
			Assert.True(Stage.gameOverDialog.activeSelf);
			Assert.False(Stage.snoozeButton.activeSelf);
			Assert.Equal("Game", Application.loadedLevelName);
			// failureStage is what giving up from the dialog sends.
			Do("send GameManager failureStage");
		}
		// Without a dialog the result scene is already loaded during the wait.
		Assert.Equal("ResultFailure", Application.loadedLevelName);
		// A failed stage is graded x and scores 0 but keeps its kills.
		Assert.Equal("x", Stats.grade);
		Assert.Equal(0, Stats.score);
		Assert.Equal(4, Stats.killedZombieCount);
		// A one-shot alarm is switched off once its stage ends.
		Assert.False(G.lastActivatedAlarmInfo.isAlarmEnabled);
		// The next stage starts with no zombie at the wall.
		Do("load Game", "fsm GameManager wallEnergy 1000", "wait 0.2");
		Assert.Equal(0, SetStage.zombiesAttackPower);
		Assert.Equal(1000, GameVars.GetFsmInt("wallEnergy").Value);
		AssertNoScriptErrors();
	}

	/// <summary>
	/// getScore: 1000 × accuracy × wall ratio, plus the days bonus, less snoozeCount × snoozePenalty
	/// (never below 0); grades: 800 and over a, 590 and under c, b between.
	/// </summary>
	[Theory]
	[InlineData(10, 0, 800, 0, 0, 800, "a")]
	[InlineData(10, 0, 799, 0, 0, 799, "b")]
	[InlineData(10, 0, 500, 0, 0, 500, "c")]
	[InlineData(10, 2, 1000, 0, 0, 800, "a")]
	[InlineData(0, 0, 1000, 0, 0, 0, "c")]
	[InlineData(10, 0, 1000, 2, 0, 800, "a")]
	[InlineData(10, 0, 1000, 11, 0, 0, "c")]
	[InlineData(10, 0, 500, 0, 2, 600, "b")]
	public void ClearedStageIsScoredAndGraded(int shots, int misses, int wall, int snoozes, int day, int score, string grade)
	{
		// Score rows traced: 10 shots with 2 background misses give 1000 × 8/10 = 800. 2 snoozes
		// take 200 from 1000, and 11 take 1100, clamped to 0. Day 2 with wall 500 adds 500 × 2 ×
		// 0.1 = 100, giving 600.
		RungAlarmGame(day, snoozes);
		for (int i = 0; i < misses; i++)
		{
			// Each miss taps the background and steps one more frame so it is fully handled before
			// the next.
			Tap("Background");
			Engine.Step();
		}
		Send("GameManager", "ShootFirearm", shots);
		Do("fsm GameManager wallEnergy " + wall);
		Assert.Equal(score, Stage.getScore());

		string shown = Do("send GameManager clearStage", "show");
		Assert.Equal("ResultSuccess", Application.loadedLevelName);
		Assert.Equal(score, Stats.score);
		Assert.Equal(grade, Stats.grade);
		Assert.Equal(G.gameData.stages[day].stageZombieCount, Stats.killedZombieCount);
		Shows(shown, "ResultSetting/score = \"" + score + "\"", "ResultSetting/grade = [grade_" + grade + "]",
			"ResultSetting/snoozeCount = \"" + snoozes + "\"", "ResultSetting/wallEnergyPercent = \"" + wall / 10 + "\"");
		// Clearing a normal stage unlocks exactly one movie.
		Assert.Single(G.saveData.unlockedMovies);
		AssertNoScriptErrors();
	}

	[Fact]
	public void CappedSoundsPlayAtMostTheCapPerPass()
	{
		// Two Spawns on stage 0 make 2 × 10 = 20 zombies, more than the sound cap.
		Do("load Game", "send GameManager Spawn", "send GameManager Spawn");
		Assert.Equal(20, Zombies.Count);
		foreach (GameObject z in Zombies)
			z.SendMessage("reachWall");
		SoundManager.Played.Clear();

		// Record when each scraped sound plays over a little more than one pass.
		List<double> times = new List<double>();
		DateTime start = DateTime.Now;
		// Sound spacing runs on real time, so the loop measures wall-clock seconds, and the 5 ms
		// sleep keeps it from spinning.
		while ((DateTime.Now - start).TotalSeconds < 4)
		{
			Engine.Step();
			foreach (AudioClip clip in SoundManager.Played)
				if (clip.name == "scraped")
					times.Add((DateTime.Now - start).TotalSeconds);
			SoundManager.Played.Clear();
			System.Threading.Thread.Sleep(5);
		}
		// Within a pass sounds are 0.254-0.296 s apart; a pass ends with a second wait.
		List<int> passes = new List<int> { 1 };
		for (int i = 1; i < times.Count; i++)
		{
			double gap = times[i] - times[i - 1];
			Assert.True(gap > 0.2, "gap " + gap);
			// A gap over 0.45 s can only be the wait between passes, so it starts a new count.
			if (gap > 0.45)
				passes.Add(1);
			else
				passes[passes.Count - 1]++;
		}
		Assert.True(passes.Count >= 2, string.Join(",", times));
		// The first pass plays exactly 10 scraped sounds although 20 zombies are at the wall.
		Assert.Equal(10, passes[0]);
		AssertNoScriptErrors();
	}

	[Fact]
	public void TutorialSetsItsZombiesAndGivesTheBoosterBack()
	{
		Do("load Game");
		// Loading stage 0 leaves the shotgun booster, type 1, to check that the tutorial restores
		// it.
		Assert.Equal(1, G.booster.firearmType);
		Do("load Tutorial", "send GameManager tutorialSetting", "send GameManager tutorialSpawn");
		Assert.Equal(6, GameVars.GetFsmInt("stageZombieCount").Value);
		// Tutorial zombies do no harm: an attack power of 0 and no wall damage after reachWall.
		Assert.Equal(0, GameVars.GetFsmInt("normalZombieAttackPower").Value);
		for (int i = 1; i <= 7; i++)
			Assert.Equal("Tutorial dialog " + i, GameVars.GetFsmString("dialog" + i).Value);
		Assert.Equal(3, Zombies.Count(z => z.name == "normalZombie(Clone)"));
		Assert.All(Zombies, z => Assert.Equal(-450, z.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("targetPosition").Value.x));
		Assert.False(Engine.Objects.First(g => g.name == "GameBackground(Clone)").activeSelf);
		Do("send normalZombie(Clone) reachWall");
		Assert.Equal(0, SetStage.zombiesAttackPower);

		Do("fsm GameManager currentKilledCount 4");
		// 4 of the tutorial's 6 zombies is 66.67 percent, returned truncated as 66.
		Assert.Equal(66, Stage.getTutorialZombieKilledPercent());

		Do("send GameManager tutorialBoosterSetting", "send GameUiSetting boosterOn");
		// The tutorial booster is firearm type 2 with 100 bullets, and 100 shots use them all.
		Assert.Equal(2, G.currentFirearm.type);
		Assert.Equal(100, G.currentBullet);
		Send("GameManager", "ShootFirearm", 100);
		Assert.False(GameVars.GetFsmBool("booster").Value);

		Do("send GameManager tutorialEnd");
		// tutorialEnd puts the stage's booster back and clears the shot count, so tutorial play
		// leaves no trace in the stage statistics.
		Assert.Equal(1, G.booster.firearmType);
		Assert.Same(G.gameData.firearms[1], G.booster.firearm);
		Assert.Equal(0, Stats.shootingCount);
		AssertNoScriptErrors();
	}

	[Fact]
	public void SuccessScreenShowsTheStageAndGoesOnToTheNextStage()
	{
		RungAlarmGame();
		// 5 shots with no miss and a full wall score 1000, and stage 0's 10 zombies count as
		// killed.
		Send("GameManager", "ShootFirearm", 5);
		string shown = Do("send GameManager clearStage", "show");
		Shows(shown, "scene ResultSuccess", "ResultSetting/killedZombieCount = \"10\"", "ResultSetting/shootingCount = \"5\"",
			"ResultSetting/surviveDays = \"1\"", "ResultSetting/score = \"1000\"", "ResultSetting/sessionScore = \"1000\"",
			"ResultSetting/killedZombieTotalCount = \"10\"", "ResultSetting/shootingTotalCount = \"5\"", "ResultSetting/averageGrade = \"a\"",
			"ResultSetting/wallEnergyPercent = \"100\"", "ResultSetting/bestIcon = [bestIcon]", "ResultSetting/normalLogo = [normalLogo]");
		// The clear time is under ten seconds, since the stage is cleared at once.
		Assert.Matches("ResultSetting/clearTime = \"00:00:0[0-9]\"", shown);
		Assert.DoesNotContain("survivalLogo", shown);
		Assert.Equal(1000, G.saveData.bestScore);
		// The best score records the day shown to the player: index 0 is day 1.
		Assert.Equal(1, G.saveData.bestScoreAcquisitionSurvivalDay);
		ResultSetting result = GameObject.Find("ResultSetting").GetComponent<ResultSetting>();
		Assert.True(result.okButton.gameObject.activeSelf);
		Assert.True(result.snoozewrapper.activeSelf);
		Assert.True(result.vhsWrapper.activeSelf);
		Assert.False(result.nextButton.gameObject.activeSelf);
		Assert.False(result.leaderboardButton.gameObject.activeSelf);

		shown = Do("send ResultSetting playClearSound", "send ResultSetting showExitConfirmDialog", "show");
		Assert.Contains("phone dialog Exit | Save and leave? | Yes, No", shown);
		// Button 0 is the first one listed, Yes, which saves and quits.
		Do("dialog 0");
		Assert.True(Engine.QuitRequested);
		// The one-shot alarm that rang is off now, and no longer booked with the phone.
		Assert.Empty(Phone.AlarmService.Instance.Alarms);
		Assert.Null(GM.db.normalSaveData.alarmInfos[0].normalAlarmSystemKey);
		// Restart reloads from save: the session holds the finished stage plus a new current one,
		// at day 1 with no grade yet.
		Restart();
		Session session = G.session;
		Assert.Equal(2, session.stageSaveDatas.Count);
		Assert.Equal("a", session.stageSaveDatas[0].stageStatistics.grade);
		Assert.Equal(1, G.stageSaveData.surviveDays);
		// The finished stage keeps its own copy of the alarm that rang.
		Assert.Equal(GM.db.normalSaveData.alarmInfos[0].setAlarmTime.hour, session.stageSaveDatas[0].alarm.hour);
		Assert.Null(G.stageSaveData.stageStatistics.grade);
		AssertNoScriptErrors();
	}

	[Fact]
	public void FailureScreenShowsItsTextAndStartsANewSession()
	{
		RungAlarmGame();
		string shown = Do("send GameManager failureStage", "send ResultSetting setFailureDescription", "send ResultSetting playFailSound", "show");
		// The failure screen picks a dead illustration from 0 to 2 and keeps it in PlayerPrefs.
		int illust = PlayerPrefs.GetInt("deadIllust");
		Assert.InRange(illust, 0, 2);
		Shows(shown, "scene ResultFailure", "ResultSetting/deadIllust = [illust_dead0" + illust + "]", "ResultSetting/grade = [grade_x]",
			"ResultSetting/surviveDays = \"0\"", "ResultSetting/score = \"0\"", "ResultSetting/averageGrade = \"x\"");
		Assert.Matches("ResultSetting/failureDescription = \"You survived 0 days, like [0-9]+ others.\"", shown);
		Assert.DoesNotContain("bestIcon", shown);

		Do("send ResultSetting properStartNewSession");
		// After a new session is started, the restart shows two sessions: the failed one with its
		// x grade, and a fresh one at day 0.
		Restart();
		Assert.Equal(2, G.saveData.sessions.Count);
		Assert.Equal("x", G.saveData.sessions[0].stageSaveDatas[0].stageStatistics.grade);
		Assert.Equal(0, G.stageSaveData.surviveDays);
		AssertNoScriptErrors();
	}

	[Fact]
	public void SurvivalClearAfterDay49IsCompleteWithSurvivalWidgets()
	{
		GM.db.isSurvival = true;
		G.stageSaveData.surviveDays = 49;
		// 2 shots with no miss and a wall of 700 give a play score of 1000 × 1 × 0.7 = 700.
		Do("load Game", "fsm GameManager wallEnergy 700");
		Send("GameManager", "ShootFirearm", 2);
		Do("send GameManager clearStage");
		Assert.Equal("ResultComplete", Application.loadedLevelName);
		// Play score 700, and the days bonus 700 × 49 × 0.1.
		Assert.Equal(700 + 3430, Stats.score);
		// A survival clear unlocks no movie.
		Assert.Empty(G.saveData.unlockedMovies);
		ResultSetting result = GameObject.Find("ResultSetting").GetComponent<ResultSetting>();
		Assert.False(result.okButton.gameObject.activeSelf);
		Assert.False(result.normalLogo.gameObject.activeSelf);
		Assert.False(result.snoozewrapper.activeSelf);
		Assert.False(result.vhsWrapper.activeSelf);
		Assert.True(result.survivalLogo.gameObject.activeSelf);
		Assert.True(result.nextButton.gameObject.activeSelf);
		Assert.True(result.leaderboardButton.gameObject.activeSelf);
		Assert.True(result.survivalOkButton.gameObject.activeSelf);
		Assert.True(result.exitButton.gameObject.activeSelf);
		// The result panel moves down to make room for the survival buttons.
		Assert.Equal(-170f, result.resultWrapper.transform.localPosition.y);
		Assert.Contains("ResultSetting/surviveDays = \"50\"", Do("show"));
		AssertNoScriptErrors();
	}
}

/*
 * Covers survival mode: the purchase check that gates it, the leaderboard input and list, and
 * sharing a result to Facebook. A LeaderboardServer runs on a free local port and GM's
 * scoreServerUrl points at it. Upload and TopScores reach that server directly over HTTP, so a
 * test can seed scores or read what the game sent, bypassing the game itself. Server requests
 * complete asynchronously, so tests wait until the loading indicator hides. Dispose stops any
 * server before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using LeaderboardServerStub;
using Newtonsoft.Json.Linq;
using Phone;
using UnityEngine;
using Xunit;

public class SurvivalTests : MenuPlayTest, IDisposable
{
	/// <summary>
	/// One client shared by every test; each test's server has its own URL, so nothing is tied to
	/// one port.
	/// </summary>
	static readonly HttpClient http = new HttpClient();
	LeaderboardServer server;
	string serverUrl;

	/// <summary>
	/// The score server stand-in on a free port, with GM pointed at it.
	/// </summary>
	void StartServer()
	{
		int port = LeaderboardServer.FreePort();
		server = LeaderboardServer.Start(port);
		// The trailing slash lets "upload" and "top?count=10" be appended directly.
		serverUrl = "http://127.0.0.1:" + port + "/";
		GM.Instance.scoreServerUrl = serverUrl;
	}

	void StopServer()
	{
		// The null check lets Dispose run after StopServer, or in a test that never started a
		// server.
		server?.Stop();
		server = null;
	}

	/// <summary>
	/// new hides the base method, but the class lists IDisposable again, so the interface call maps
	/// here and the server stops before the base cleanup.
	/// </summary>
	public new void Dispose()
	{
		StopServer();
		base.Dispose();
	}

	/// <summary>
	/// Another player's score, sent straight to the server.
	/// </summary>
	void Upload(string id, string countryCode, string displayName, int score, int survivalDay)
	{
		Dictionary<string, string> form = new Dictionary<string, string>
		{
			["id"] = id, ["countryCode"] = countryCode, ["displayName"] = displayName,
			["score"] = score.ToString(), ["survivalDay"] = survivalDay.ToString(), ["survivalSecond"] = "0",
		};
		// Blocks until the server answers; a non-success status throws and fails the test.
		http.PostAsync(serverUrl + "upload", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
	}

	/// <summary>
	/// The top ten entries from the server's "scores" array, in the order the server returns them.
	/// </summary>
	JArray TopScores() => (JArray)JObject.Parse(http.GetStringAsync(serverUrl + "top?count=10").Result)["scores"];

	/// <summary>
	/// Survival mode bought (the store marked paid by the test), then a won and a lost survival
	/// stage: the session scores 1000 over 1 day, and the lost stage's result scene is open.
	/// </summary>
	void SurvivalSessionLost()
	{
		AlarmService.Instance.MarkPaidForTest();
		// After payment is marked, the purchase check opens SurvivalMain; PlayStage then wins one
		// stage and loses the next.
		Do("send GM checkPurchaseSurvivalMode");
		Assert.Equal("SurvivalMain", Application.loadedLevelName);
		PlayStage(true);
		LeaveResult();
		PlayStage(false);
		Assert.Equal("ResultFailure", Application.loadedLevelName);
	}

	/// <summary>
	/// SurvivalScore open and its request answered (the loading indicator hidden again).
	/// </summary>
	static bool LeaderboardLoaded() => Application.loadedLevelName == "SurvivalScore" && LoadingClock()?.activeSelf == false;

	/// <summary>
	/// Single throws unless exactly one flag row has that country name.
	/// </summary>
	static GameObject FlagRow(string countryName) =>
		Engine.Objects.Single(g => g.name == "CountryFlagItem(Clone)" && Text(g, "CountryNameLabel") == countryName);

	[Fact]
	public void SurvivalStartsOnlyOnceTheStorePurchaseIsPaid()
	{
		AlarmRang();
		PlayStage(true);
		string saved = PlayerPrefs.GetString("normalSaveData");
		string inMemory = Newtonsoft.Json.JsonConvert.SerializeObject(GM.db.normalSaveData);

		// Before payment the check neither changes scene nor mode, and normalSaveData is compared
		// as JSON, both stored and in memory, to prove it was not touched.
		Do("send ResultSetting checkPurchaseSurvivalMode", "wait 0.1");
		Assert.Equal("ResultSuccess", Application.loadedLevelName);
		Assert.False(GM.db.isSurvival);
		Assert.Equal(saved, PlayerPrefs.GetString("normalSaveData"));
		Assert.Equal(inMemory, Newtonsoft.Json.JsonConvert.SerializeObject(GM.db.normalSaveData));

		AlarmService.Instance.MarkPaidForTest();
		string shown = Do("send ResultSetting checkPurchaseSurvivalMode", "wait 0.1", "show");
		Assert.Contains("scene SurvivalMain", shown);
		Assert.True(GM.db.isSurvival);
		AudioSource bgm = Active("GM").GetComponent<AudioSource>();
		Assert.True(bgm.isPlaying);
		Assert.Equal("SurvivalMain", bgm.clip.name);

		// A survival stage is kept in the survival save data only.
		PlayStage(true);
		Assert.Contains("ResultSetting/survivalLogo = [survivalLogo]", Do("show"));
		Do("send ResultSetting properSaveStageData");
		Assert.Equal("a", GM.db.survivalSaveData.sessions[0].stageSaveDatas[0].stageStatistics.grade);
		// Saving a survival stage writes only to survivalSaveData; normal data keeps its earlier
		// JSON.
		Assert.Equal(inMemory, Newtonsoft.Json.JsonConvert.SerializeObject(GM.db.normalSaveData));
	}

	[Fact]
	public void LeaderboardInputPrefillsPicksAFlagUploadsAndCancels()
	{
		StartServer();
		GM.Instance.countryCode = "JP";
		SurvivalSessionLost();

		string input = Do("send ResultSetting goToLeaderboardInput", "show");
		// The name starts empty and the flag is prefilled from countryCode JP.
		Shows(input, "scene LeaderboardInput", "InputDialog/NameInputLabel = \"\"", "InputDialog/CountryFlagSprite = [flag_jp]", "InputDialog/CountryNameLabel = \"Japan\"");
		Assert.DoesNotContain("CountryFlagDialog", input);

		Do("send CountryFlagSelectButton OnClick");
		// The flag list loads asynchronously behind the loading clock.
		WaitUntil(() => !LoadingClock().activeSelf);
		string flags = Do("show");
		Assert.Contains("CountryFlagDialog/CountryFlagScrollView/CountryFlagGrid/CountryFlagItem(Clone)/CountryFlagSprite = [flag_kr]", flags);
		// One name label per entry in countryFlags, so every country is listed.
		Assert.Equal(GM.Instance.countryFlags.Count, flags.Split('\n').Count(line => line.StartsWith("CountryFlagDialog/") && line.Contains("/CountryNameLabel = ")));
		Assert.DoesNotContain("InputDialog", flags);
		Assert.False(LoadingClock().activeSelf);

		FlagRow("Korea").SendMessage("OnClick");
		string picked = Do("show");
		Shows(picked, "InputDialog/CountryFlagSprite = [flag_kr]", "InputDialog/CountryNameLabel = \"Korea\"");
		Assert.DoesNotContain("CountryFlagDialog", picked);

		// An unknown code changes nothing.
		Assert.Equal(picked, Do("send FlagLoader flagSelected XX", "show"));

		// The label text is set directly, as typing would.
		Active("NameInputLabel").GetComponent<UILabel>().text = "Alice";
		Do("send OkButton OnClick");
		WaitUntil(LeaderboardLoaded);
		JObject uploaded = (JObject)TopScores().Single();
		// The uploaded entry has the picked country and the session's score of 1000 over 1 day.
		Assert.Equal(new object[] { "Alice", "KR", 1000, 1 }, new object[] { (string)uploaded["displayName"], (string)uploaded["countryCode"], (int)uploaded["score"], (int)uploaded["survivalDay"] });
		Assert.True(GM.Instance.session.scoreUploaded);

		// Back on the result scene, the input opens with the last name and country; cancel returns.
		Do("send ExitButton OnClick");
		Assert.Equal("ResultFailure", Application.loadedLevelName);
		Shows(Do("send ResultSetting goToLeaderboardInput", "show"), "InputDialog/NameInputLabel = \"Alice\"", "InputDialog/CountryNameLabel = \"Korea\"");
		// Cancel returns without uploading; the server still holds one score.
		Do("send CancelButton OnClick");
		Assert.Equal("ResultFailure", Application.loadedLevelName);
		Assert.Single(TopScores());
	}

	[Fact]
	public void LeaderboardInputOkWithTheServerStoppedLogsAndHidesLoading()
	{
		StartServer();
		SurvivalSessionLost();
		// The server stops after the session, so only the upload fails.
		StopServer();
		Do("send ResultSetting goToLeaderboardInput");

		string log = Logged(() =>
		{
			Do("send OkButton OnClick");
			WaitUntil(() => !LoadingClock().activeSelf);
		});
		Assert.Contains("failed to uploadscore", log);
		Assert.Equal("LeaderboardInput", Application.loadedLevelName);
		Assert.False(LoadingClock().activeSelf);
		// A failed upload leaves scoreUploaded false.
		Assert.False(GM.Instance.session.scoreUploaded);
	}

	[Fact]
	public void LeaderboardListsTwoPlayersInScoreOrderAndTheOwnBestRow()
	{
		StartServer();
		GM.Instance.countryCode = "KR";
		SurvivalSessionLost();
		// A higher score from another device must rank above this player's.
		Upload("other-device", "US", "Bob", 5000, 4);
		Do("send ResultSetting goToLeaderboardInput");
		Active("NameInputLabel").GetComponent<UILabel>().text = "Alice";
		Do("send OkButton OnClick");
		WaitUntil(LeaderboardLoaded);
		string shown = Do("show");
		List<GameObject> rows = Rows(Active("LeaderboardGrid"));
		Assert.Equal(2, rows.Count);
		Assert.Equal(new[] { "Bob", "5000", "4", "flag_us", "icon_1st" }, new[] { Text(rows[0], "NameLabel"), Text(rows[0], "ScoreLabel"), Text(rows[0], "DayLabel"), Sprite(rows[0], "FlagSprite"), Sprite(rows[0], "RankSprite") });
		Assert.Equal(new[] { "Alice", "1000", "1", "flag_kr", "icon_2nd" }, new[] { Text(rows[1], "NameLabel"), Text(rows[1], "ScoreLabel"), Text(rows[1], "DayLabel"), Sprite(rows[1], "FlagSprite"), Sprite(rows[1], "RankSprite") });
		// The higher-ranked row sits higher on screen.
		Assert.True(rows[0].transform.localPosition.y > rows[1].transform.localPosition.y);

		// The own row repeats this player's entry with its rank and the box_me background.
		Shows(shown, "MyLeaderboardItem/NameLabel = \"Alice\"", "MyLeaderboardItem/RankSprite = [icon_2nd]", "MyLeaderboardItem/Background = [box_me]");
		Assert.DoesNotContain("MyLeaderboardItem/EmptyLabel", shown);
		Assert.False(LoadingClock().activeSelf);
	}

	[Fact]
	public void LeaderboardWithTheServerStoppedLogsAndHidesLoading()
	{
		StartServer();
		// Stopping the server before the scene loads makes the list request fail.
		StopServer();
		string log = Logged(() =>
		{
			Do("load SurvivalScore");
			WaitUntil(LeaderboardLoaded);
		});
		Assert.Contains("failed to load leaderboardData", log);
		Assert.Empty(Rows(Active("LeaderboardGrid")));
		Assert.Contains("MyLeaderboardItem/EmptyLabel", Do("show"));
	}

	// Leaderboard rule: ranks 1 to 3 show a medal, 4 and below the number.
	[Fact]
	public void LeaderboardRowsShowMedalsForTheTopThreeAndNumbersBelow()
	{
		StartServer();
		for (int i = 1; i <= 5; i++)
			Upload("device-" + i, "DE", "Player " + i, 1000 - i, i);
		Do("load SurvivalScore");
		WaitUntil(LeaderboardLoaded);

		List<GameObject> rows = Rows(Active("LeaderboardGrid"));
		Assert.Equal(5, rows.Count);
		string[] medals = { "icon_1st", "icon_2nd", "icon_3rd" };
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal("Player " + (i + 1), Text(rows[i], "NameLabel"));
			Assert.Equal("flag_de", Sprite(rows[i], "FlagSprite"));
			bool medal = i < 3;
			Assert.Equal(medal, Child(rows[i], "RankSprite").activeSelf);
			Assert.Equal(!medal, Child(rows[i], "RankLabel").activeSelf);
			if (medal)
				Assert.Equal(medals[i], Sprite(rows[i], "RankSprite"));
			else
				Assert.Equal((i + 1).ToString(), Text(rows[i], "RankLabel"));
		}
		// This player has not uploaded: the own row is the empty one.
		Assert.Contains("MyLeaderboardItem/EmptyLabel", Do("show"));
	}

	[Fact]
	public void FacebookShareHidesCapturesSharesAndDisablesTheButton()
	{
		AlarmRang();
		PlayStage(true);
		GameObject ok = Active("okButton"), facebook = Active("FacebookButton");
		// takeScreenshot hides the OK and Facebook buttons at once so they stay out of the
		// capture.
		Active("Screenshot").SendMessage("takeScreenshot");
		Assert.False(ok.activeSelf);
		Assert.False(facebook.activeSelf);

		// After 0.3 s the capture and share are done: the buttons return, the Shared dialog opens,
		// and the button is disabled.
		string shown = Do("wait 0.3", "show");
		Assert.True(ok.activeSelf);
		Assert.True(facebook.activeSelf);
		Assert.Contains("phone dialog Shared |  | OK", shown);
		Assert.False(facebook.GetComponent<UIImageButton>().isEnabled);
		Assert.True(GM.Instance.session.sharedOnFacebook);
		Assert.False(LoadingClock().activeSelf);

		Do("dialog 0", "load ResultSuccess");
		// The disabled state comes from the session's sharedOnFacebook, so it survives a reload of
		// the scene.
		Assert.False(Active("FacebookButton").GetComponent<UIImageButton>().isEnabled);
	}

	// The capture fails: the listed objects stay hidden while no file comes, and the phone's
	// failure answer opens the failure dialog and leaves the button enabled.
	[Fact]
	public void FacebookShareFailureOpensTheFailureDialog()
	{
		AlarmRang();
		PlayStage(false);
		// Makes the next capture fail, so no screenshot file is written.
		Application.CaptureScreenshotFails = true;
		// An earlier capture's file does not count as this capture's.
		System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png"), "");
		GameObject facebook = Active("FacebookButton");
		Active("Screenshot").SendMessage("takeScreenshot");
		Do("wait 0.3");
		// With no file, the buttons stay hidden.
		Assert.False(facebook.activeSelf);

		// An answer of 0 from the phone is treated as failure.
		string shown = Do("send Screenshot facebookShareCallback 0", "show");
		Assert.Contains("phone dialog Share failed | Please try again. | OK", shown);
		Assert.True(facebook.GetComponent<UIImageButton>().isEnabled);
		Assert.False(GM.Instance.session.sharedOnFacebook);
	}
}

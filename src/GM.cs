/*
 * Runs for the whole app on the first scene's object. Awake publishes Instance; Start loads game
 * data, country flags and the score server address from resources, reads both save slots, and
 * loads Main. The saveData, session and stageSaveData getters point at the last session and last
 * stage of whichever slot db.isSurvival selects. Loading Game prepares the stage, possibly marking
 * an alarm as rung and setting needToCheckAlarm. Update then turns that flag into one checkAlarm
 * pass, which schedules or clears system alarms and saves. Score uploads and leaderboard fetches
 * run as coroutines that hand the finished WWW to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;
using ZombieAlarm;

public delegate void WWWRequestCallback(WWW www);

/// <summary>
/// 첫 씬의 게임 매니저. 씬이 바뀌어도 남는다(DontDestroyOnLoad).
/// 저장 데이터, 게임 데이터, 세션과 스테이지, 알람 예약, 점수 서버 요청을 맡는다.
/// </summary>
public class GM : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so other scripts can reach GM once its Awake has run.
	/// </summary>
	public static GM Instance;
	/// <summary>
	/// Start replaces this with a new SaveDatabase before filling both slots.
	/// </summary>
	public static SaveDatabase db = new SaveDatabase();

	public GameData gameData;
	public List<CountryFlag> countryFlags;
	public string countryCode;
	public string scoreServerUrl;	// Resources/ScoreServer.txt

	public Booster booster;
	public Firearm currentFirearm;
	public int currentBullet;

	public AlarmInfo editingAlarmInfo;
	public AlarmInfo lastActivatedAlarmInfo;
	/// <summary>
	/// Set by prepareStage. Update calls checkAlarm while it is true, and checkAlarm clears it, so
	/// each request gives one pass.
	/// </summary>
	public bool needToCheckAlarm;
	public ScoreResult lastReceivedScoreResult;

	// 울린 알람으로 시작한 스테이지인지 (끝나면 앱을 닫는다)
	private bool startedByAlarm;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		gameData = JsonConvert.DeserializeObject<GameData>(((TextAsset)Resources.Load("GameData")).text);
		countryFlags = JsonConvert.DeserializeObject<List<CountryFlag>>(((TextAsset)Resources.Load("CountryFlags")).text);
		scoreServerUrl = ((TextAsset)Resources.Load("ScoreServer")).text.Trim();
		countryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;

		db = new SaveDatabase();
		db.normalSaveData = loadSaveData("normalSaveData");
		db.survivalSaveData = loadSaveData("survivalSaveData");
		// makeBooster reads gameData, so it has to follow the loads above; type 0 takes the first
		// firearm and the first booster dialog.
		booster = makeBooster(0);

		// 폰의 메시지(gameOrSnooze, startGame)를 받는 객체는 씬이 바뀌어도 남아야 한다.
		DontDestroyOnLoad(AndroidManager.getInstance());
		loadScene("Main");
	}

	void Update()
	{
		if (needToCheckAlarm)
			checkAlarm();
	}

	public static void DebugLog(object message)
	{
		Debug.Log(message);
	}

	public static void DebugLogError(object message)
	{
		Debug.LogError(message);
	}

	#region 저장
	private SaveData loadSaveData(string key)
	{
		// A missing key returns the null default, which yields a fresh SaveData.
		string json = PlayerPrefs.GetString(key, null);
		SaveData data = (json == null) ? new SaveData() : JsonConvert.DeserializeObject<SaveData>(json);

		// A slot always ends up with at least one session holding a stage at surviveDays 0. On
		// first run the session and stageSaveData getters therefore have a last element to return.
		if (data.sessions.Count == 0)
		{
			Session session = makeNewSession();
			session.stageSaveDatas.Add(makeNewStageSaveData(0));
			data.sessions.Add(session);
		}
		return data;
	}

	public void save()
	{
		// Writes only the normal slot; survival data goes through saveSurvival.
		PlayerPrefs.SetString("normalSaveData", JsonConvert.SerializeObject(db.normalSaveData));
		PlayerPrefs.Save();
	}

	public void saveSurvival()
	{
		PlayerPrefs.SetString("survivalSaveData", JsonConvert.SerializeObject(db.survivalSaveData));
		PlayerPrefs.Save();
	}
	#endregion

	#region 세션, 스테이지
	public SaveData saveData
	{
		get { return db.isSurvival ? db.survivalSaveData : db.normalSaveData; }
	}

	public Session session
	{
		// A new session becomes current simply by being appended.
		get { return saveData.sessions[saveData.sessions.Count - 1]; }
	}

	public StageSaveData stageSaveData
	{
		get { return session.stageSaveDatas[session.stageSaveDatas.Count - 1]; }
	}

	/// <summary>
	/// 이번 스테이지의 게임 데이터. 마지막 스테이지 이후는 마지막 스테이지를 되풀이한다.
	/// </summary>
	public StageGameData stageGameData
	{
		// Example: with 5 stages and surviveDays 7, Math.Min(7, 4) picks index 4.
		get { return gameData.stages[Math.Min(stageSaveData.surviveDays, gameData.stages.Count - 1)]; }
	}

	public Session makeNewSession()
	{
		return new Session();
	}

	public StageSaveData makeNewStageSaveData(int surviveDays)
	{
		StageSaveData data = new StageSaveData();
		data.surviveDays = surviveDays;
		data.realDate = getRealDate();
		return data;
	}

	public string getRealDate()
	{
		// Year, month and day are joined by slashes, month and day without leading zeros, under
		// the invariant culture.
		return DateTime.Now.ToString("yyyy/M/d", CultureInfo.InvariantCulture);
	}

	public bool isBestScore(int score)
	{
		// A tie with the stored best counts as best.
		return score >= saveData.bestScore;
	}

	private Booster makeBooster(int firearmType)
	{
		Booster b = new Booster();
		b.firearmType = firearmType;
		b.firearm = gameData.firearms[firearmType];
		b.dialog = gameData.boosterDialogs[firearmType];
		return b;
	}
	#endregion

	#region 영화
	/// <summary>
	/// 아직 열리지 않은 다음 영화를 연다.
	/// </summary>
	public void unlockMovie()
	{
		List<Unlock> unlocked = saveData.unlockedMovies;
		// Movies unlock in list order because the new entry's index is the count so far: with 2
		// unlocked, the next gets index 2. Once every movie in gameData is unlocked, nothing
		// changes.
		if (unlocked.Count >= gameData.movies.Count)
			return;

		Unlock unlock = new Unlock();
		unlock.index = unlocked.Count;
		unlock.date = getRealDate();
		unlock.isNew = true;
		unlocked.Add(unlock);
	}

	public bool hasNewUnlockedMovie()
	{
		List<Unlock> unlocked = saveData.unlockedMovies;
		// Looks only at the newest unlock; hasAnyNewUnlockedMovie checks them all.
		return unlocked.Count > 0 && unlocked[unlocked.Count - 1].isNew;
	}

	public bool hasAnyNewUnlockedMovie()
	{
		return saveData.unlockedMovies.Exists(u => u.isNew);
	}

	public Unlock getMovieUnlockInfo(int index)
	{
		return saveData.unlockedMovies.Find(u => u.index == index);
	}
	#endregion

	#region 씬
	/// <summary>
	/// savePrevScene 이면 지금 씬 이름을 "prevSceneName" 에 남긴다 (ExitButton, 취소 버튼이 돌아갈 곳).
	/// </summary>
	public void loadScene(string sceneName, bool showLoadingIndicator = false, bool savePrevScene = false)
	{
		// Recorded before LoadLevel, so it names the scene being left.
		if (savePrevScene)
			PlayerPrefs.SetString("prevSceneName", Application.loadedLevelName);

		// Main always returns to normal mode. Game runs prepareStage before the load call, so
		// booster and alarm state are ready. SurvivalMain starts looping music on GM's
		// AudioSource, which survivalMainBGMOff stops.
		if (sceneName == "Main")
			db.isSurvival = false;
		else if (sceneName == "Game")
			prepareStage();
		else if (sceneName == "SurvivalMain")
		{
			AudioSource bgm = GetComponent<AudioSource>();
			bgm.clip = Resources.Load("Sounds/SurvivalMain") as AudioClip;
			bgm.loop = true;
			bgm.Play();
		}

		showLoading(showLoadingIndicator);
		Application.LoadLevel(sceneName);
	}

	/// <summary>
	/// 스테이지의 부스터를 정하고, 알람 모드면 시간이 된 알람을 lastActivatedAlarmInfo 로 삼는다.
	/// </summary>
	private void prepareStage()
	{
		// The booster is set in both modes; survival stops here and leaves alarm state untouched.
		booster = makeBooster(stageGameData.boosterType);
		if (db.isSurvival)
			return;

		DateTime now = DateTime.UtcNow;
		AlarmInfo rung = null;
		// For each alarm, a due snooze is checked before a due normal time, and only one of the
		// two is reset. If several alarms are due, the last in the list becomes rung.
		foreach (AlarmInfo info in db.normalSaveData.alarmInfos)
		{
			if (info.snoozeAlarmTime != DateTime.MinValue.ToUniversalTime() && info.snoozeAlarmTime <= now)
			{
				info.resetSnoozeTime();
				rung = info;
			}
			else if (info.isNormalAlarmTimeSet() && info.normalAlarmTime <= now)
			{
				info.resetNormalAlarmTime();
				rung = info;
			}
		}

		// Reached only when no saved alarm is due; a missing alarmAmPm key reads as empty and is
		// skipped.
		if (rung == null && PlayerPrefs.GetString("alarmAmPm") != "")
		{
			// InstantAlarm 이 남긴 시각으로 반복 없는 새 알람을 울린다. 다음 스테이지가 다시 쓰지 않도록 지운다.
			rung = new AlarmInfo();
			rung.setAlarmTime.amPm = PlayerPrefs.GetString("alarmAmPm");
			rung.setAlarmTime.hour = PlayerPrefs.GetInt("alarmHour");
			rung.setAlarmTime.minute = PlayerPrefs.GetInt("alarmMinute");
			foreach (string key in new string[] { "alarmAmPm", "alarmHour", "alarmMinute", "alarmSecond" })
				PlayerPrefs.DeleteKey(key);
		}

		// The rung alarm, saved or built, becomes lastActivatedAlarmInfo, whose clientVolume
		// backToPreviousClientVolume restores. A built alarm is not added to alarmInfos.
		startedByAlarm = (rung != null);
		if (rung != null)
		{
			lastActivatedAlarmInfo = rung;
			needToCheckAlarm = true;
		}
	}

	public void quitOrMain()
	{
		// 스테이지가 끝나며 꺼진 알람(반복 없는 알람)을 시스템에서도 지운다.
		checkAlarm();
		// startedByAlarm holds the value left by the latest prepareStage.
		if (startedByAlarm)
			Application.Quit();
		else
			loadScene("Main");
	}

	public MainBackgroundLoader mainBackgroundLoader
	{
		get { return GetComponent<MainBackgroundLoader>(); }
	}

	public void showLoading(bool show)
	{
		GetComponent<ClockLoadingIndicator>().ShowIndicator(show);
	}

	public void survivalMainBGMOff()
	{
		GetComponent<AudioSource>().Stop();
	}

	public void playOneShotSound(AudioClip clip)
	{
		GetComponent<AudioSource>().PlayOneShot(clip);
	}

	public void backToPreviousClientVolume()
	{
		// Does nothing until a stage has had a rung alarm.
		if (lastActivatedAlarmInfo != null)
			AndroidManager.getInstance().setVolume(lastActivatedAlarmInfo.clientVolume);
	}
	#endregion

	#region 알람
	public void AddAlarmInfo(AlarmInfo alarmInfo)
	{
		db.normalSaveData.alarmInfos.Add(alarmInfo);
	}

	public void RemoveAlarmInfo(AlarmInfo alarmInfo)
	{
		// The system entry is cleared before the object leaves the list.
		alarmInfo.clearAlarmFromSystem();
		db.normalSaveData.alarmInfos.Remove(alarmInfo);
	}

	/// <summary>
	/// 켜진 알람은 다음 시간을, 요청된 스누즈는 스누즈 시간을 시스템에 예약하고, 꺼진 알람은 시스템에서 지운다.
	/// </summary>
	private void checkAlarm()
	{
		DateTime now = DateTime.UtcNow;
		foreach (AlarmInfo info in db.normalSaveData.alarmInfos)
		{
			// A pending snooze request becomes a snooze time and is registered even when the alarm
			// is disabled.
			if (info.isSnoozeRequestTimeSet())
			{
				info.snoozeAlarmTime = info.getNextSnoozeAlarmTime();
				info.resetSnoozeRequestTime();
				info.registerSnoozeToSystem();
			}

			if (info.isAlarmEnabled)
			{
				info.normalAlarmTime = info.getNextNormalAlarmTime();
				// The time moves forward one day at a time until it is after now and, when
				// repeatDayFlag is nonzero, falls on a local weekday that isRepeatDay accepts.
				// With flag 0, only the first test applies.
				while (info.normalAlarmTime <= now || (info.repeatDayFlag != 0 && !info.isRepeatDay((int)info.normalAlarmTime.ToLocalTime().DayOfWeek)))
					info.AddOneDayToNormalAlarmTime();
				info.registerNormalAlarmToSystem();
			}
			else if (!info.isSnoozing())
			{
				info.clearAlarmFromSystem();
			}
		}

		// Saved after every pass; the flag is then cleared so Update does not repeat the pass.
		save();
		needToCheckAlarm = false;
	}
	#endregion

	#region 서바이벌 구매
	public void checkPurchaseSurvivalMode()
	{
		AndroidManager.getInstance().purchaseSurvivalMode();
	}

	/// <summary>
	/// 스토어의 대답. "1" 이면 서바이벌 모드를 켠다.
	/// </summary>
	private void purchaseSurvivalModeCallback(string paid)
	{
		// Any answer other than "1" leaves the mode unchanged.
		if (paid != "1")
			return;

		// isSurvival is set before loading, so saveData points at the survival slot in the next
		// scene.
		db.isSurvival = true;
		loadScene("SurvivalMain");
	}
	#endregion

	#region 국기, 점수 서버
	public CountryFlag getCountryFlag(string code)
	{
		return countryFlags.Find(f => f.countryCode == code);
	}

	public void uploadScore(string countryCode, string displayName, int score, int survivalDay, int survivalSecond, WWWRequestCallback callback)
	{
		WWWForm form = new WWWForm();
		form.AddField("id", SystemInfo.deviceUniqueIdentifier);
		form.AddField("countryCode", countryCode);
		form.AddField("displayName", displayName);
		form.AddField("score", score);
		form.AddField("survivalDay", survivalDay);
		form.AddField("survivalSecond", survivalSecond);
		// The URL is scoreServerUrl with "upload" appended directly, so the stored base must carry
		// its own trailing separator. The device identifier is sent as id.
		StartCoroutine(request(new WWW(scoreServerUrl + "upload", form), callback));
	}

	public void getTopRankScores(WWWRequestCallback callback, int count)
	{
		// Only the identifier is escaped; count is an int.
		string url = string.Format("{0}top?count={1}&id={2}", scoreServerUrl, count, Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier));
		StartCoroutine(request(new WWW(url), callback));
	}

	private IEnumerator request(WWW www, WWWRequestCallback callback)
	{
		// Yielding the WWW waits for it to finish; the callback then receives it with no check of
		// success here.
		yield return www;
		callback(www);
	}
	#endregion
}

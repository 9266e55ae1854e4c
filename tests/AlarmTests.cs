using System;
using System.Linq;
using Phone;
using UnityEngine;
using Xunit;
using ZombieAlarm;

public class AlarmTests : PlayTest
{
	const string Row = "AlarmListSetting/grid/0_AlarmItem(Clone)/";
	const string Setting = "send AlarmSetting ";
	static readonly string[] Save = { Setting + "saveAlarmValuesAndSetAlarm", Setting + "saveStageSaveData", Setting + "goToMain" };
	static readonly string[] Weekdays = { Setting + "goToAlarmRepeatDaySettingScene", Setting + "initLabels", Setting + "weekDaysCheck", Setting + "backToAlarmSettingScene", Setting + "initLabels" };

	static string Label(string path, string text) => path + " = \"" + text + "\"";

	static string Sprite(string path, string name) => path + " = [" + name + "]";

	static AlarmInfo Alarm(int index = 0) => GM.db.normalSaveData.alarmInfos[index];

	static AlarmService Phone => AlarmService.Instance;

	static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	static DayItem[] Days() => Find<UIGrid>("alarmDayGrid").GetComponentsInChildren<DayItem>();

	static string[] DayIcons() => Days().Select(d => d.icon.spriteName).ToArray();

	/// <summary>
	/// A new alarm with the given volume on the slider, saved, back in Main.
	/// </summary>
	void NewAlarm(float volume, params string[] settingActions)
	{
		Do("send MainSetting goToAlarmSetting", Setting + "initLabels");
		Do(settingActions);
		Find<UISlider>("volumeSlider").value = volume;
		Do(Save);
	}

	/// <summary>
	/// The first alarm's booked time comes a second from now and the phone rings.
	/// </summary>
	void RingFirstAlarm()
	{
		Alarm().normalAlarmTime = DateTime.UtcNow.AddSeconds(1);
		Alarm().registerNormalAlarmToSystem();
		Do("wait 1.5");
	}

	/// <summary>
	/// The phone's text for the next local time at hour:minute, on one of days if any are given.
	/// </summary>
	static string Next(int hour, int minute, params int[] days)
	{
		DateTime t = DateTime.Today.AddHours(hour).AddMinutes(minute);
		while (t <= DateTime.Now || (days.Length > 0 && !days.Contains((int)t.DayOfWeek)))
			t = t.AddDays(1);
		return t.ToString("yyyy-MM-dd HH:mm:ss");
	}

	/// <summary>A row shows the time, lit repeat days and the on box.</summary>
	[Fact]
	public void ListRowShowsTimeRepeatDaysAndState()
	{
		AddAlarm(new[] { Setting + "showDial", "pick 18:30" }.Concat(Weekdays).ToArray());
		string shown = Do("show");
		Assert.Contains(Label(Row + "amPm", "PM"), shown);
		Assert.Contains(Label(Row + "hour", "06"), shown);
		Assert.Contains(Label(Row + "minute", "30"), shown);
		Assert.Contains(Sprite(Row + "boxAlarmOn", "boxAlarmOn"), shown);
		Assert.DoesNotContain(Row + "boxAlarmOff", shown);
		Assert.DoesNotContain(Row + "boxSnooze", shown);
		AlarmItem item = Find<AlarmItem>("0_AlarmItem(Clone)");
		UILabel[] days = { item.sunLabel, item.monLabel, item.tueLabel, item.wedLabel, item.thuLabel, item.friLabel, item.satLabel };
		Assert.Equal(new[] { 0.4f, 1, 1, 1, 1, 1, 0.4f }, days.Select(d => d.color.r));
	}

	/// <summary>Clicking a row switches it off and on, saved, unbooked and booked again.</summary>
	[Fact]
	public void ClickingRowTogglesSavesAndRebooks()
	{
		AddAlarm();
		Do("send 0_AlarmItem(Clone) onClick");
		Assert.Empty(Phone.Alarms);
		Restart();
		string shown = Do("show");
		Assert.Contains(Sprite(Row + "boxAlarmOff", "boxAlarmOff"), shown);
		Assert.DoesNotContain(Row + "boxAlarmOn", shown);
		shown = Do("send 0_AlarmItem(Clone) onClick", "show");
		Assert.Contains(Sprite(Row + "boxAlarmOn", "boxAlarmOn"), shown);
		Assert.Contains("phone alarm 2 " + Next(7, 0) + " 0", shown);
	}

	/// <summary>A new alarm starts at the defaults and saves what was set on screen.</summary>
	[Fact]
	public void NewAlarmSavesWhatWasSetAndIsBooked()
	{
		Do("send MainSetting goToAlarmSetting", Setting + "initLabels");
		string shown = Do("show");
		foreach (string s in new[] { Label("AlarmSetting/amPmLabel", "AM"), Label("AlarmSetting/hourLabel", "07"), Label("AlarmSetting/minuteLabel", "00"), Label("AlarmSetting/snoozeLabel", "5"), Sprite("AlarmSetting/soundToggle", "btn_sound"), Sprite("AlarmSetting/vibrationToggle", "btn_vib") })
			Assert.Contains(s, shown);
		Assert.Null(GameObject.Find("deleteAlarmButton"));
		shown = Do(Setting + "increaseHour", Setting + "increaseHour", Setting + "decreaseHour", Setting + "increaseFiveMinutes", Setting + "increaseMinute", Setting + "decreaseMinute", Setting + "soundOff", Setting + "vibrationOff", "show");
		Assert.Contains(Sprite("AlarmSetting/soundToggle", "btn_sound_d"), shown);
		Assert.Contains(Sprite("AlarmSetting/vibrationToggle", "btn_vib_d"), shown);
		Find<UISlider>("volumeSlider").value = 0.4f;
		shown = Do(Save.Append("show").ToArray());
		Assert.Contains("scene Main", shown);
		Assert.Contains(Label(Row + "hour", "08") + "\n" + Label(Row + "minute", "05"), shown);
		Assert.Contains("phone alarm 1 " + Next(8, 5) + " 0", shown);
		Assert.True(Alarm().isAlarmEnabled && !Alarm().sound && !Alarm().vibrate && Alarm().volume == 0.4f);
	}

	/// <summary>Editing replaces the listed alarm; a picked time left unsaved changes nothing.</summary>
	[Fact]
	public void EditReplacesAlarmAndLeavingWithoutSavingKeepsIt()
	{
		AddAlarm();
		Do("send 0_AlarmItem(Clone) goSetting", Setting + "initLabels", Setting + "increaseHour", Setting + "soundOff");
		Assert.NotNull(GameObject.Find("deleteAlarmButton"));
		string shown = Do(Save.Append("show").ToArray());
		Assert.Contains(Label(Row + "hour", "08"), shown);
		Assert.Single(GM.db.normalSaveData.alarmInfos);
		Assert.False(Alarm().sound);
		Assert.Equal("phone alarm 2 " + Next(8, 0) + " 0", shown.Split('\n').Single(l => l.StartsWith("phone alarm")));
		shown = Do("send 0_AlarmItem(Clone) goSetting", Setting + "initLabels", Setting + "showDial", "pick 18:30", "show");
		Assert.Contains(Label("AlarmSetting/amPmLabel", "PM"), shown);
		shown = Do(Setting + "goToMain", "show");
		Assert.Contains(Label(Row + "amPm", "AM") + "\n" + Label(Row + "hour", "08") + "\n" + Label(Row + "minute", "00"), shown);
		Assert.Equal(8, Alarm().setAlarmTime.hour);
	}

	/// <summary>Day buttons and radios in the repeat scene; the days come back to AlarmSetting as circles.</summary>
	[Fact]
	public void RepeatDaysPickedByButtonsShowAsCircles()
	{
		Do("send MainSetting goToAlarmSetting", Setting + "initLabels");
		Assert.Contains(Label("AlarmSetting/noRepeatAlarmLabel", "No repeat"), Do("show"));
		Do(Setting + "goToAlarmRepeatDaySettingScene", Setting + "initLabels");
		Assert.All(DayIcons(), s => Assert.Equal("btn_day_d", s));
		Do("send AlarmSetting/alarmDayGrid/Day(Clone) OnClick");
		Days()[6].SendMessage("OnClick");
		Assert.Equal(new[] { "btn_sun", "btn_day_d", "btn_day_d", "btn_day_d", "btn_day_d", "btn_day_d", "btn_sat" }, DayIcons());
		Assert.True(Find<UIToggle>("weekendsToggle").value);
		Days()[1].SendMessage("OnClick");
		Assert.True(Find<UIToggle>("dummyToggle").value && !Find<UIToggle>("weekendsToggle").value);
		string shown = Do(Setting + "backToAlarmSettingScene", Setting + "initLabels", "show");
		Assert.DoesNotContain("noRepeatAlarmLabel", shown);
		Assert.Equal(new[] { "[circle_sat]", "[circle_day]", "[circle_sun]" }, shown.Split('\n').Where(l => l.StartsWith("AlarmSetting/alarmDayGrid/Day(Clone)/icon")).Select(l => l.Split(' ')[2]));
		Do(Save);
		Assert.Equal(new[] { 0, 1, 6 }, Alarm().getRepeatDays());
	}

	/// <summary>All / weekdays / weekends presets, the radio on reopening, and rollback to the saved days.</summary>
	[Fact]
	public void RepeatDayPresetsAndRollback()
	{
		AddAlarm(Weekdays);
		Do("send 0_AlarmItem(Clone) goSetting", Setting + "initLabels", Setting + "goToAlarmRepeatDaySettingScene", Setting + "initLabels");
		Assert.True(Find<UIToggle>("weekDaysToggle").value);
		Do(Setting + "allDaysCheck");
		Assert.Equal(new[] { "btn_sun", "btn_day", "btn_day", "btn_day", "btn_day", "btn_day", "btn_sat" }, DayIcons());
		Do(Setting + "weekendsCheck");
		Assert.Equal(new[] { "btn_sun", "btn_day_d", "btn_day_d", "btn_day_d", "btn_day_d", "btn_day_d", "btn_sat" }, DayIcons());
		string shown = Do(Setting + "allDaysCheck", Setting + "backToAlarmSettingScene", Setting + "initLabels", "show");
		Assert.Single(shown.Split('\n'), l => l.StartsWith("AlarmSetting/alarmDayGrid/Day(Clone)/icon = [circle_all]"));
		Do(Setting + "goToAlarmRepeatDaySettingScene", Setting + "initLabels");
		Assert.True(Find<UIToggle>("allDaysToggle").value);
		Do(Setting + "weekendsCheck", Setting + "rollbackRepeatDaysFlag", Setting + "backToAlarmSettingScene", Setting + "initLabels");
		Assert.Equal(5, Do("show").Split('\n').Count(l => l.EndsWith("/icon = [circle_day]")));
	}

	/// <summary>The time picker's answer shows as AM/PM, hour and minute.</summary>
	[Fact]
	public void TimePickerSetsLabels()
	{
		Do("send MainSetting goToAlarmSetting", Setting + "initLabels", Setting + "showDial");
		Assert.Equal(DateTime.Today.AddHours(7), NativePicker.Instance.OpenTime);
		string shown = Do("pick 18:30", "show");
		Assert.Contains(Label("AlarmSetting/amPmLabel", "PM") + "\n" + Label("AlarmSetting/hourLabel", "06") + "\n" + Label("AlarmSetting/minuteLabel", "30"), shown);
		shown = Do(Setting + "showDial", "pick 00:05", "show");
		Assert.Contains(Label("AlarmSetting/amPmLabel", "AM") + "\n" + Label("AlarmSetting/hourLabel", "12") + "\n" + Label("AlarmSetting/minuteLabel", "05"), shown);
	}

	/// <summary>The two-button dialog; Cancel keeps the alarm, Delete removes it and goes to Main.</summary>
	[Fact]
	public void DeleteAsksThenRemovesAlarm()
	{
		AddAlarm();
		Do("send 0_AlarmItem(Clone) goSetting", Setting + "initLabels", Setting + "showDeleteAlarmConfirmDialog");
		Assert.Contains("phone dialog Delete alarm | Delete this alarm? | Delete, Cancel", Do("show"));
		string shown = Do("dialog 1", "show");
		Assert.Contains("scene AlarmSetting", shown);
		Assert.DoesNotContain("phone dialog", shown);
		Assert.Single(GM.db.normalSaveData.alarmInfos);
		shown = Do(Setting + "showDeleteAlarmConfirmDialog", "dialog 0", "show");
		Assert.Contains("scene Main", shown);
		Assert.DoesNotContain("AlarmItem", shown);
		Assert.DoesNotContain("phone alarm", shown);
		Restart();
		Assert.DoesNotContain("AlarmItem", Do("show"));
	}

	/// <summary>Every enabled alarm is booked; a weekday alarm for its next weekday, its key kept.</summary>
	[Fact]
	public void EnabledAlarmsAreBookedForTheirNextDay()
	{
		AddAlarm(Weekdays);
		AddAlarm(Setting + "decreaseHour", Setting + "increaseFiveMinutes");
		BookedAlarm[] booked = Phone.Alarms.ToArray();
		Assert.Equal(2, booked.Length);
		Assert.Equal(new BookedAlarm(Alarm(0).normalAlarmSystemKey, Next(7, 0, 1, 2, 3, 4, 5), 62), booked.Single(b => b.RepeatFlag != 0));
		Assert.Equal(new BookedAlarm(Alarm(1).normalAlarmSystemKey, Next(6, 5), 0), booked.Single(b => b.RepeatFlag == 0));
	}

	/// <summary>The phone rings, the game starts on that alarm with its volume, and the old volume comes back.</summary>
	[Fact]
	public void RungAlarmStartsGameWithItsSound()
	{
		NewAlarm(0.4f, Setting + "vibrationOff");
		RingFirstAlarm();
		Assert.Contains("phone dialog Alarm |", Do("show"));
		Assert.Contains("scene Game", Do("dialog 0", "show"));
		Assert.Same(Alarm(), GM.Instance.lastActivatedAlarmInfo);
		Do("send GameManager playAlarmSound", "send GameManager vibrate");
		Assert.Equal(6, Phone.Volume);
		Assert.True(Find<AudioSource>("GameManager").isPlaying);
		Assert.Equal(0, Handheld.VibrateCount);
		Do("send GM backToPreviousClientVolume");
		Assert.Equal(7, Phone.Volume);
	}

	/// <summary>Snoozing in the game books the snooze and quits; the list shows it and a click cancels it.</summary>
	[Fact]
	public void SnoozeIsBookedShownAndCancelled()
	{
		AddAlarm();
		RingFirstAlarm();
		Do("dialog 0", "send GameManager snooze", "wait 0.5");
		Assert.True(Engine.QuitRequested);
		Assert.Equal(1, Alarm().setAlarmTime.snoozeCount);
		BookedAlarm snooze = Phone.Alarms.Single(b => b.Key == Alarm().snoozeAlarmSystemKey);
		Assert.InRange(DateTime.Parse(snooze.Time) - DateTime.Now, TimeSpan.FromMinutes(4.9), TimeSpan.FromMinutes(5));
		Restart();
		Assert.Contains(Sprite(Row + "boxSnooze", "boxSnooze"), Do("show"));
		string shown = Do("send 0_AlarmItem(Clone) onClick", "show");
		Assert.DoesNotContain("boxSnooze", shown);
		Assert.Contains(Sprite(Row + "boxAlarmOff", "boxAlarmOff"), shown);
		Assert.Null(Alarm().snoozeAlarmSystemKey);
		Assert.Null(Alarm().normalAlarmSystemKey);
	}

	/// <summary>The snooze button asks for the alarm check (the alarm is booked anew) and goes to Main.</summary>
	[Fact]
	public void SnoozeButtonChecksAlarmsAndGoesToMain()
	{
		AddAlarm();
		string shown = Do("load Game", "send SnoozeButton OnClick", "show");
		Assert.Contains("scene Main", shown);
		Assert.Contains("phone alarm 2 " + Next(7, 0) + " 0", shown);
		Assert.Equal("2", Alarm().normalAlarmSystemKey);
	}

	/// <summary>The instant alarm makes the phone ring within its seconds, and its stage can be cleared.</summary>
	[Fact]
	public void InstantAlarmRings()
	{
		Do("send InstantAlarm setInstantAlarm");
		Assert.Single(Phone.Alarms);
		Assert.Null(Phone.OpenDialog);
		Do("wait 3.2");
		Assert.Contains("phone dialog Alarm |", Do("show"));
		string shown = Do("dialog 0", "send GameManager Spawn", "tap normalZombie(Clone)", "send GameManager ShootFirearm", "send GameManager clearStage", "wait 1", "show");
		Assert.Contains("scene ResultSuccess", shown);
		Assert.Contains(Label("ResultSetting/snoozeCount", "0"), shown);
		Assert.Equal("", PlayerPrefs.GetString("alarmAmPm"));
	}

	/// <summary>Main counts down to the alarm booked for the coming hour; 00 with none.</summary>
	[Fact]
	public void RemainingTimeCountsDown()
	{
		Assert.Contains(Label("SetRemainTime/RemainHour", "00") + "\n" + Label("SetRemainTime/RemainMinute", "00") + "\n" + Label("SetRemainTime/RemainSecond", "00"), Do("show"));
		AddAlarm(Setting + "showDial", "pick " + DateTime.Now.AddMinutes(30).ToString("HH:mm"));
		TimeSpan first = Remaining();
		Do("wait 1.2");
		Assert.Equal("00", Find<UILabel>("RemainHour").text);
		Assert.InRange(first, TimeSpan.FromMinutes(28.9), TimeSpan.FromMinutes(30));
		Assert.InRange((first - Remaining()).TotalSeconds, 1, 3);
	}

	static TimeSpan Remaining() => new TimeSpan(int.Parse(Find<UILabel>("RemainHour").text), int.Parse(Find<UILabel>("RemainMinute").text), int.Parse(Find<UILabel>("RemainSecond").text));

	/// <summary>The exit button returns to the scene kept as "prevSceneName".</summary>
	[Fact]
	public void ExitButtonReturnsToPreviousScene()
	{
		Assert.Contains("scene HistoryList", Do("send MainSetting goToHistoryList", "show"));
		Assert.Contains("scene Main", Do("send ExitButton OnClick", "show"));
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZombieAlarm;

public class AlarmRuleTests
{
	/// <summary>Repeat days: out-of-range days are ignored, a set replaces the days, isRepeatDays needs all.</summary>
	[Fact]
	public void RepeatDayRules()
	{
		AlarmInfo a = new AlarmInfo();
		a.setRepeatDays(-1, 1, 3, 7, 40);
		Assert.Equal(new[] { 1, 3 }, a.getRepeatDays());
		Assert.Equal(10, a.repeatDayFlag);
		Assert.True(a.isRepeatDays(1, 3));
		Assert.False(a.isRepeatDays(1, 2));
		Assert.False(a.isRepeatDay(7));
		a.repeatWeekends();
		Assert.Equal(new[] { 0, 6 }, a.getRepeatDays());
		a.setRepeatDays((List<int>)null);
		Assert.Empty(a.getRepeatDays());
	}

	/// <summary>
	/// The next and previous alarm fall on a repeat day with no repeat day between them and today, across the
	/// week end too (e.g. Saturday-only seen from Monday); a one-shot alarm keeps today's time.
	/// </summary>
	[Fact]
	public void NextAndPreviousAlarmTimesAcrossTheWeek()
	{
		List<int[]> sets = Enumerable.Range(0, 7).Select(d => new[] { d }).ToList();
		sets.Add(new[] { 0, 6 });
		sets.Add(new[] { 1, 2, 3, 4, 5 });
		DateTime today = DateTime.Today;
		foreach (int[] days in sets)
		{
			AlarmInfo a = new AlarmInfo();
			a.setRepeatDays(days);
			DateTime next = a.getNextNormalAlarmTime().ToLocalTime();
			DateTime prev = a.getPrevNormalAlarmTime().ToLocalTime();
			string what = string.Join(",", days);
			Assert.True(next.TimeOfDay == TimeSpan.FromHours(7) && prev.TimeOfDay == TimeSpan.FromHours(7), what);
			Assert.True(days.Contains((int)next.DayOfWeek) && days.Contains((int)prev.DayOfWeek), what + ": " + next + " / " + prev);
			for (DateTime d = today; d < next.Date; d = d.AddDays(1))
				Assert.False(days.Contains((int)d.DayOfWeek), what + ": next " + next);
			for (DateTime d = today.AddDays(-1); d > prev.Date; d = d.AddDays(-1))
				Assert.False(days.Contains((int)d.DayOfWeek), what + ": prev " + prev);
			Assert.InRange((today - prev.Date).Days, 1, 7);
		}
		AlarmInfo once = new AlarmInfo();
		Assert.Equal(today.AddHours(7), once.getNextNormalAlarmTime().ToLocalTime());
		Assert.Equal(today.AddHours(7), once.getPrevNormalAlarmTime().ToLocalTime());
	}
}

public class AlarmSettingRuleTests : PlayTest
{
	/// <summary>
	/// A picked time in 12-hour form (00 is 12 AM, 12 is 12 PM, 13 is 01 PM), then the buttons wrapping
	/// within 01-12 and 00-59 (57 + 5 gives 00).
	/// </summary>
	[Theory]
	[InlineData("00:00", null, "AM 12 00")]
	[InlineData("12:00", null, "PM 12 00")]
	[InlineData("13:00", null, "PM 01 00")]
	[InlineData("12:00", "increaseHour", "PM 01 00")]
	[InlineData("01:00", "decreaseHour", "AM 12 00")]
	[InlineData("00:59", "increaseMinute", "AM 12 00")]
	[InlineData("00:57", "increaseFiveMinutes", "AM 12 00")]
	[InlineData("00:00", "decreaseMinute", "AM 12 59")]
	public void PickedTimeAndButtonWrapArounds(string picked, string button, string expected)
	{
		Do("send MainSetting goToAlarmSetting", "send AlarmSetting initLabels", "send AlarmSetting showDial", "pick " + picked);
		if (button != null)
			Do("send AlarmSetting " + button);
		string shown = string.Join(" ", new[] { "amPmLabel", "hourLabel", "minuteLabel" }.Select(n => GameObject.Find(n).GetComponent<UILabel>().text));
		Assert.Equal(expected, shown);
	}
}

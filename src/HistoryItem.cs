/*
 * Fills one history card from a saved stage record: real date, alarm time with two-digit hour and
 * minute, one-based survive day, clear time, kill count and a grade icon.
 */
using UnityEngine;
using Newtonsoft.Json;

public class HistoryItem : MonoBehaviour {

	public UILabel date;
	public UILabel alarmAmPm;
	public UILabel alarmHour;
	public UILabel alarmMinute;
	public UILabel survivalDay;
	public UILabel playTime;
	public UILabel killedZombieCount;
	public UISprite grade;

	
	public void setData(ZombieAlarm.StageSaveData stageSaveData)
	{
		date.text = stageSaveData.realDate;

		alarmAmPm.text = stageSaveData.alarm.amPm;
		alarmHour.text = stageSaveData.alarm.hour.ToString("D2");
		alarmMinute.text = stageSaveData.alarm.minute.ToString("D2");
		survivalDay.text = (stageSaveData.surviveDays+1).ToString();
		// clearTime is in seconds and only minutes and seconds are shown, so 3725 s (1 h 2 min 5
		// s) shows as 02:05.
		System.TimeSpan ts = System.TimeSpan.FromSeconds(stageSaveData.stageStatistics.clearTime);
		playTime.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
		killedZombieCount.text = stageSaveData.stageStatistics.killedZombieCount.ToString();

		// Grade "x" uses the dead icon; any other grade maps to "icon_" plus the grade, so "a"
		// gives "icon_a".
		if(stageSaveData.stageStatistics.grade.Equals("x")){
			grade.spriteName = "icon_dead";
		}else{
			grade.spriteName = string.Format("icon_{0}", stageSaveData.stageStatistics.grade);
		}
	}
}

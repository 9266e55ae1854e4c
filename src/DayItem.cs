/*
 * Renders one weekday button of an alarm's repeat settings and, in the AlarmRepeatDaySetting
 * scene, toggles that day on click. setData picks the sprite from the day index, with 0, 6 and 7
 * getting their own sprites. It dims the button when the alarm repeats on fewer than seven days
 * and not on this one, and sets the localization key. OnClick edits the alarm's repeat-day list,
 * redraws through setData and asks AlarmSetting to refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using ZombieAlarm;

/// <summary>
/// 요일 아이템
/// </summary>
public class DayItem : MonoBehaviour {
	public UISprite icon;
	public UILabel label;

	private int type;
	private AlarmSetting alarmSetting;
	private AlarmInfo alarmInfo;

	public DayItem()
	{
	}

	void Start() {
		if(Application.loadedLevelName.Equals("AlarmRepeatDaySetting")) {
			var gameObject = GameObject.FindGameObjectWithTag("gm");
			alarmSetting = gameObject.GetComponent<AlarmSetting>();
		}
	}

	/**
	 * 요일 아이템 Data
	 */
	public void setData(AlarmInfo alarmInfo, int spriteType, bool isButton = false) {
		this.alarmInfo = alarmInfo;
		type = spriteType;
		switch(spriteType) {
			case 0:
				icon.spriteName = isButton? "btn_sun":"circle_sun";
				label.color = Color.white;
				break;
			case 6:
				icon.spriteName = isButton? "btn_sat":"circle_sat";
				label.color = Color.white;
				break;
			case 7:
				icon.spriteName = "circle_all";
				label.color = Color.black;
				break;
			default:
				icon.spriteName = isButton? "btn_day":"circle_day";
				label.color = Color.white;
				break;
		}

		// When all seven days are set, no day is dimmed.
		if(alarmInfo.getRepeatDays().Count < 7 && !alarmInfo.isRepeatDay(spriteType)) {
			icon.spriteName = "btn_day_d";
		}

		UILocalize localize = label.GetComponent<UILocalize>();
		localize.key = string.Format("DAY_{0}", spriteType);
	}

	private void OnClick() {
		if(Application.loadedLevelName.Equals("AlarmRepeatDaySetting")) {
			List<int> repeatDays = alarmInfo.getRepeatDays();

			// The dimmed sprite marks an unset day, so the click adds it; otherwise the click
			// removes it.
			if(icon.spriteName.Contains("btn_day_d")) {
				repeatDays.Add(type);
				alarmInfo.repeatDayFlag = 0;
				alarmInfo.setRepeatDays(repeatDays);
				setData(alarmInfo, type, true);
			} else {
				repeatDays.Remove(type);
				alarmInfo.repeatDayFlag = 0;
				alarmInfo.setRepeatDays(repeatDays);
				setData(alarmInfo, type, true);
			}
			
			alarmSetting.updateRadios();
		}
	}
}

/*
 * Shows one saved alarm as a list row and lets the user toggle it. setData writes the zero-padded
 * time, greys the weekday labels that are not repeat days, and picks one of three looks: snoozing,
 * on or off. A click either cancels the snooze or flips the enabled flag, saves through the shared
 * GM, and redraws by calling setData again. goSetting finds the alarm by the index prefix in the
 * GameObject name and opens the settings scene with that alarm set as the one being edited.
 */
using UnityEngine;
using ZombieAlarm;

public class AlarmItem : MonoBehaviour {

    public UILabel sunLabel, monLabel, tueLabel, wedLabel, thuLabel, friLabel, satLabel;
    public UILabel amPm, hour, minute, colon;
    public UISprite boxAlarmBar, boxAlarmOn, boxAlarmOff, boxSnooze;

    private GM G;

    private AlarmInfo alarmInfo;

    void Awake()
    {
        this.G = GM.Instance;
    }

	// Use this for initialization
	void Start () {
	}

    public void setData(AlarmInfo alarmInfo)
    {
        this.alarmInfo = alarmInfo;

        amPm.text = alarmInfo.setAlarmTime.amPm;
        // D2 pads to two digits, so an hour of 7 shows as "07".
        hour.text = alarmInfo.setAlarmTime.hour.ToString("D2");
        minute.text = alarmInfo.setAlarmTime.minute.ToString("D2");

        // Every day label is greyed first so that a redraw after a change clears days no longer
        // repeated; then each repeat day turns white, e.g. a repeatDayFlag of 65 (bits 0 and 6)
        // lights Sun and Sat.
        Color disable = new Color(0.4f, 0.4f, 0.4f);
        sunLabel.color = disable;
        monLabel.color = disable;
        tueLabel.color = disable;
        wedLabel.color = disable;
        thuLabel.color = disable;
        friLabel.color = disable;
        satLabel.color = disable;
        
        if (alarmInfo.isRepeatDay(0)) sunLabel.color = Color.white;
        if (alarmInfo.isRepeatDay(1)) monLabel.color = Color.white;
        if (alarmInfo.isRepeatDay(2)) tueLabel.color = Color.white;
        if (alarmInfo.isRepeatDay(3)) wedLabel.color = Color.white;
        if (alarmInfo.isRepeatDay(4)) thuLabel.color = Color.white;
        if (alarmInfo.isRepeatDay(5)) friLabel.color = Color.white;
        if (alarmInfo.isRepeatDay(6)) satLabel.color = Color.white;

        // Snoozing is checked before the enabled flag, so a snoozing alarm always shows the snooze
        // box, whatever isAlarmEnabled holds.
        if (alarmInfo.isSnoozing())
            alarmSnoozing();
        else if (alarmInfo.isAlarmEnabled)
            alarmOn();
        else
            alarmOff();
    }

    void goSetting()
    {
        // The index comes from the name prefix, e.g. "3_AlarmItem" gives 3; int.Parse throws if
        // the name lacks a numeric prefix before the underscore.
        int index = int.Parse(name.Split('_')[0]);
        GM.DebugLog("index: " + index);
        G.editingAlarmInfo = G.saveData.alarmInfos[index];
        G.loadScene("AlarmSetting", false, true);
    }

    public void onClick()
    {
        // While snoozing, the enabled flag is not toggled here; cancelSnooze itself disables the
        // alarm when no repeat day is set.
        if (alarmInfo.isSnoozing())
            alarmInfo.cancelSnooze();
        else
            alarmInfo.isAlarmEnabled = !alarmInfo.isAlarmEnabled;

        save();

        // draw UI
        setData(alarmInfo);
    }

    public void alarmSnoozing()
    {
        sunLabel.alpha = 1;
        monLabel.alpha = 1;
        tueLabel.alpha = 1;
        wedLabel.alpha = 1;
        thuLabel.alpha = 1;
        friLabel.alpha = 1;
        satLabel.alpha = 1;
        amPm.alpha = 1;
        hour.alpha = 1;
        minute.alpha = 1;
        colon.alpha = 1;
        boxAlarmBar.alpha = 1;

        boxAlarmOn.gameObject.SetActive(true);
        boxAlarmOff.gameObject.SetActive(false);
        boxSnooze.gameObject.SetActive(true);
    }

    public void alarmOn()
    {
        sunLabel.alpha = 1;
        monLabel.alpha = 1;
        tueLabel.alpha = 1;
        wedLabel.alpha = 1;
        thuLabel.alpha = 1;
        friLabel.alpha = 1;
        satLabel.alpha = 1;
        amPm.alpha = 1;
        hour.alpha = 1;
        minute.alpha = 1;
        colon.alpha = 1;
        boxAlarmBar.alpha = 1;

        boxAlarmOn.gameObject.SetActive(true);
        boxAlarmOff.gameObject.SetActive(false);
        boxSnooze.gameObject.SetActive(false);
    }

    public void alarmOff()
    {
        sunLabel.alpha = 0.5f;
        monLabel.alpha = 0.5f;
        tueLabel.alpha = 0.5f;
        wedLabel.alpha = 0.5f;
        thuLabel.alpha = 0.5f;
        friLabel.alpha = 0.5f;
        satLabel.alpha = 0.5f;
        amPm.alpha = 0.5f;
        hour.alpha = 0.5f;
        minute.alpha = 0.5f;
        colon.alpha = 0.5f;
        boxAlarmBar.alpha = 0.5f;

        boxAlarmOn.gameObject.SetActive(false);
        boxAlarmOff.gameObject.SetActive(true);
        boxSnooze.gameObject.SetActive(false);
    }

    private void save()
    {
        // The flag is raised before saving, so the GM knows to re-check scheduled alarms after
        // this change.
        G.needToCheckAlarm = true;
        G.save();
    }
}

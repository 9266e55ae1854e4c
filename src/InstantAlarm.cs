using UnityEngine;

public class InstantAlarm : MonoBehaviour {
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Reads the countdown in seconds from the child label's text. int.Parse throws if that text is
	/// not a whole number.
	/// </summary>
	private void setInstantAlarm(){
		GM.DebugLog(this);
		UILabel time = GetComponentInChildren<UILabel>();
		int countdownSeconds = int.Parse(time.text);

		GM.DebugLog(string.Format("countdown seconds: {0}", countdownSeconds));

		System.DateTime now = System.DateTime.Now;
		// Rebuilt from whole fields to drop milliseconds before adding the countdown.
		System.DateTime alarmTime = new System.DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).AddSeconds(countdownSeconds);
		GM.DebugLog(string.Format("now: {0}", now.ToString()));
		GM.DebugLog(string.Format("alarm time: {0}", alarmTime.ToString()));

		//set alarm preference settings
		string tempAmPm = "AM";
		int tempHour = alarmTime.Hour;
		int tempMinute = alarmTime.Minute;
		int tempSecond = alarmTime.Second;
		// Stored as 12-hour parts, so 15 becomes 3 PM, 12 stays 12 PM and 0 becomes 12 AM.
		if (tempHour >= 12) {
			tempAmPm = "PM";
			tempHour = (tempHour - 1) % 12 + 1;
		} else if (tempHour == 0) {
			tempHour = 12;
		}
		
		// These prefs hold the alarm time that is due when the countdown ends.
		PlayerPrefs.SetString("alarmAmPm", tempAmPm);
		PlayerPrefs.SetInt("alarmHour", tempHour);
		PlayerPrefs.SetInt("alarmMinute", tempMinute);
		PlayerPrefs.SetInt("alarmSecond", tempSecond);
		GM.DebugLog(string.Format("playerpref alarm: {0} {1:D2}:{2:D2}:{3:D2}", tempAmPm, tempHour, tempMinute, tempSecond));

		//set alarm
		AndroidManager.getInstance().instantAlarm(countdownSeconds);

		//reload GameUI
		GM.Instance.loadScene(Application.loadedLevelName);
	}

}

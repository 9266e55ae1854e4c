using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZombieAlarm;
using UnityEngine;

/// <summary>
/// Scene controller shared by the AlarmSetting and AlarmRepeatDaySetting scenes; all edits go to a
/// working copy of the alarm until saveAlarmValuesAndSetAlarm writes it back.
/// </summary>
public class AlarmSetting : MonoBehaviour {
	/********** External references **********/
	public UILabel amPmLabel;
	public UILabel hourLabel;
	public UILabel minuteLabel;
	public UILabel snoozeLabel;
    public UISprite soundToggle;
	public UISprite vibrationToggle;
	public UISlider volumeSlider;
	public UIGrid alarmDayGrid;
	public UILabel noRepeatAlarmLabel;
	public UIImageButton deleteAlarmButton;
	public UIToggle allDaysToggle;
	public UIToggle weekDaysToggle;
	public UIToggle weekendsToggle;
	public UIToggle dummyToggle;
	public UILabel iphoneWarningLabel;		// Not available on android.
	/******************************/
	
	/********** Internal members **********/
	private GM G;
	private PlayMakerFSM soundToggleFSM;
	private PlayMakerFSM vibrationToggleFSM;
	private DayItem[] dayItems;

	// 복제본 alarmInfo. 최종 값 저장 전까지는 이 객체 하나로 조작한다.
    private ZombieAlarm.AlarmInfo dummyAlarmInfo;
	/**********************************/

	// Use this for initialization
	void Start () {
		G = GM.Instance;
		
		if ( soundToggle != null )
        {
            this.soundToggleFSM = soundToggle.GetComponent<PlayMakerFSM> ();
		}
		
		if ( vibrationToggle != null )
        {
            this.vibrationToggleFSM = vibrationToggle.GetComponent<PlayMakerFSM> ();
		}
		
		if ( deleteAlarmButton != null ) {
			if ( G.editingAlarmInfo == null ) {
				deleteAlarmButton.gameObject.SetActive ( false );
			}
			else {
				deleteAlarmButton.gameObject.SetActive ( true );
			}
		}

		// Control appearance of warning message on IOS.
		if ( Application.platform == RuntimePlatform.IPhonePlayer
			  && iphoneWarningLabel != null ) {
			iphoneWarningLabel.gameObject.SetActive ( true );
		}
		
		// dummyAlarmInfo 초기화. AlarmSetting, AlarmRepeatDaySetting 씬에서만 수행한다.
		string sceneName = Application.loadedLevelName;
		// The working copy comes first from PlayerPrefs, so edits survive moving between the two
		// setting scenes; otherwise it clones the alarm being edited, or starts a new one.
		if ( sceneName.Equals ( "AlarmSetting" ) || sceneName.Equals ( "AlarmRepeatDaySetting" ) ) {
			// Deserialize
			ZombieAlarm.AlarmInfo loadedAlarmInfo = getDeserializedAlarmInfo ();
			
			if ( loadedAlarmInfo != null ) {
				dummyAlarmInfo = loadedAlarmInfo;
			}
			else {
				GM.DebugLog ( "AlarmSetting loaded" );
				GM.DebugLog ( "G.editingAlarmInfo: " + G.editingAlarmInfo );
				
				if ( G.editingAlarmInfo != null ) {
					GM.DebugLog ( "originalAlarmInfo setted" );
					
					// A clone, so cancelling or going back to Main leaves the listed alarm
					// untouched.
					dummyAlarmInfo = G.editingAlarmInfo.clone ();
				}
				else {
					GM.DebugLog ( "new alarminfo setted" );
					
					dummyAlarmInfo = new ZombieAlarm.AlarmInfo ();
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/*
	 * Initialize number labels.
	 */
	void initLabels () {
		if ( amPmLabel != null ) {
			amPmLabel.text = dummyAlarmInfo.setAlarmTime.amPm;
		}

		if ( hourLabel != null ) {
			hourLabel.text = dummyAlarmInfo.setAlarmTime.hour.ToString ( "D2" );
		}
		
		if ( minuteLabel != null ) {
			minuteLabel.text = dummyAlarmInfo.setAlarmTime.minute.ToString ( "D2" );
		}
		
        if (snoozeLabel != null)
        {
            snoozeLabel.text = this.dummyAlarmInfo.snoozeMinute.ToString();
        }
		
		// Control toggle button image
		if ( soundToggle != null ) {
			if ( dummyAlarmInfo.sound == true )
            {
                soundToggle.spriteName = "btn_sound";
                this.soundToggleFSM.FsmVariables.GetFsmBool("modeSound").Value = true;
			}
			else
            {
                soundToggle.spriteName = "btn_sound_d";
                this.soundToggleFSM.FsmVariables.GetFsmBool("modeSound").Value = false;
			}
	    }
		
		if ( vibrationToggle != null ) {
			if ( dummyAlarmInfo.vibrate == true )
            {
				vibrationToggle.spriteName = "btn_vib";
                this.vibrationToggleFSM.FsmVariables.GetFsmBool("modeVibration").Value = true;
			}
			else
            {
				vibrationToggle.spriteName = "btn_vib_d";
                this.vibrationToggleFSM.FsmVariables.GetFsmBool("modeVibration").Value = false;
			}
		}
		
		if ( volumeSlider != null ) {
            volumeSlider.value = dummyAlarmInfo.volume;
		}
		
		// 요일 관련 항목
		if ( alarmDayGrid != null ) {
			if ( Application.loadedLevelName.Equals ( "AlarmSetting" ) ) {							// AlarmSetting 에서의 요일 표시
				// With no repeat days the grid is hidden and the "no repeat" label shows instead.
				if ( dummyAlarmInfo.getRepeatDays ().Count == 0 ) {
					alarmDayGrid.gameObject.SetActive ( false );
					noRepeatAlarmLabel.gameObject.SetActive ( true );
				}
				else {
					alarmDayGrid.gameObject.SetActive ( true );
					noRepeatAlarmLabel.gameObject.SetActive ( false );
				
					List<int> repeatDays = dummyAlarmInfo.getRepeatDays ();
					// 요일은 뒷쪽부터 순서대로 채우도록 한다. (추가 순서 역순)
					repeatDays.Reverse ();
					
					for ( int i = 0 ; i < repeatDays.Count ; i ++ ) {
						GameObject dayItemClone = Instantiate ( Resources.Load ( "Prefabs/AlarmSetting/Day" ) ) as GameObject;
						// Grid sort doesn't work without this.
						dayItemClone.collider.enabled = false;
					
						DayItem dayItem = dayItemClone.GetComponent<DayItem> ();
                        dayItemClone.transform.parent = this.alarmDayGrid.transform;
						dayItemClone.transform.localScale = new Vector3 ( 1.0f, 1.0f, 0.0f );
						
						// When all seven days repeat, a single item built with value 7 is placed
						// and the loop stops, so one item stands in for every day.
						if ( repeatDays.Count == 7 ) {
							dayItem.setData ( dummyAlarmInfo, 7, false );
							break;
						}
						else {
							dayItem.setData ( dummyAlarmInfo, repeatDays[i], false );
						}

					}
                    // Sorting is turned off and the layout reversed so the grid keeps the order in
                    // which items were added.
                    this.alarmDayGrid.sorted = false;
                    this.alarmDayGrid.reverse = true;
                    this.alarmDayGrid.Reposition();
				}
			}
			else if ( Application.loadedLevelName.Equals ( "AlarmRepeatDaySetting" ) ) {				// AlarmRepeatDaySetting 에서의 요일 표시
				// The radios are built unchecked and only the one matching the stored days is
				// switched on below.
				allDaysToggle.startsActive = false;
				weekDaysToggle.startsActive = false;
				weekendsToggle.startsActive = false;
				
				// Sunday부터 순서대로 채우도록 코드가 작성돼 있으므로 grid sorting option 불필요.
				
				for ( int i = 0 ; i < 7 ; i ++ ) {
					GameObject dayItemClone = Instantiate ( Resources.Load ( "Prefabs/AlarmSetting/Day" ) ) as GameObject;
                    dayItemClone.transform.parent = this.alarmDayGrid.transform;
					dayItemClone.transform.localScale = new Vector3 ( 1.0f, 1.0f, 0.0f );
					
					DayItem dayItem = dayItemClone.GetComponent<DayItem> ();
					// Items are built for day indices 0 to 6 in order, so the grid needs no
					// sorting and dayItems[i] matches day i.
					dayItem.setData ( dummyAlarmInfo, i, true );
				}

				List<int> repeatDays = dummyAlarmInfo.getRepeatDays ();
				if ( repeatDays.Count == 7 ) {
					allDaysToggle.value = true;
				}
				else if ( dummyAlarmInfo.isRepeatDays ( new int[] { 1, 2, 3, 4, 5 } ) ) {
					weekDaysToggle.value = true;
				}
				else if ( dummyAlarmInfo.isRepeatDays ( new int[] { 0, 6 } ) ) {
					weekendsToggle.value = true;
				}
					
				// 재정렬
                this.alarmDayGrid.Reposition();
				
				// dayItems 초기화
				dayItems = alarmDayGrid.GetComponentsInChildren<DayItem> ( );
			}
		}
	}
	
	/********** UIEvent callbacks **********/
	void increaseHour () {
		// Hours wrap within 1 to 12 on a 12-hour clock, for example 12 steps up to 01 and 01 steps
		// down to 12.
		int hour = int.Parse ( hourLabel.text );
		hour ++;
	
		if ( hour <= 12 ) {
			hourLabel.text = hour.ToString ( "D2" );
		}
		else {
			hourLabel.text = "01";
		}
	}
	
	void decreaseHour () {
		int hour = int.Parse ( hourLabel.text );
		hour --;
	
		if ( hour >= 1 ) {
			hourLabel.text = hour.ToString ( "D2" );
		}
		else {
			hourLabel.text = "12";
		}
	}
	
	void increaseMinute () {
		int minute = int.Parse ( minuteLabel.text );
		minute ++;
	
		if ( minute < 60 ) {
			minuteLabel.text = minute.ToString ( "D2" );
		}
		else {
			minuteLabel.text = "00";
		}
	}
	
	/// <summary>
	/// Any value past 59 resets to 00 rather than carrying over, so 57 plus 5 gives 00, not 02.
	/// </summary>
	void increaseFiveMinutes () {
		int minute = int.Parse ( minuteLabel.text );
		minute += 5;
	
		if ( minute < 60 ) {
			minuteLabel.text = minute.ToString ( "D2" );
		}
		else {
			minuteLabel.text = "00";
		}
	}
	
	void decreaseMinute () {
		int minute = int.Parse ( minuteLabel.text );
		minute --;
	
		if ( minute >= 0 ) {
			minuteLabel.text = minute.ToString ( "D2" );
		}
		else {
			minuteLabel.text = "59";
		}
	}
	
	void soundOn () {
        this.soundToggleFSM.FsmVariables.GetFsmBool("modeSound").Value = true;
        soundToggle.spriteName = "btn_sound";
	}
	
	void soundOff () {
        this.soundToggleFSM.FsmVariables.GetFsmBool("modeSound").Value = false;
        soundToggle.spriteName = "btn_sound_d";
	}

	void vibrationOn () {
        this.vibrationToggleFSM.FsmVariables.GetFsmBool("modeVibration").Value = true;
        vibrationToggle.spriteName = "btn_vib";
	}

	void vibrationOff () {
        this.vibrationToggleFSM.FsmVariables.GetFsmBool("modeVibration").Value = false;
        vibrationToggle.spriteName = "btn_vib_d";
	}
	
	/*
	 * Save new alarm value and queue next alarm
	 */
	void saveAlarmValuesAndSetAlarm () {
		// The labels and FSM flags hold the values shown on screen; they are copied into the
		// working copy only here.
		dummyAlarmInfo.snoozeMinute = int.Parse ( snoozeLabel.text );
        dummyAlarmInfo.vibrate = this.vibrationToggleFSM.FsmVariables.GetFsmBool("modeVibration").Value;
        dummyAlarmInfo.sound = this.soundToggleFSM.FsmVariables.GetFsmBool("modeSound").Value;
		dummyAlarmInfo.volume = volumeSlider.value;
		
		dummyAlarmInfo.setAlarmTime.amPm = amPmLabel.text;
		dummyAlarmInfo.setAlarmTime.hour = int.Parse ( hourLabel.text );
		dummyAlarmInfo.setAlarmTime.minute = int.Parse ( minuteLabel.text );
		
		// Turn alarm on
		dummyAlarmInfo.isAlarmEnabled = true;
		
		GM.DebugLog ( "dummyAlarmInfo: " + dummyAlarmInfo );
		// Save setting, and queue next alarm
		if ( G.editingAlarmInfo == null ) {		// 새로 만든 알람.
			GM.DebugLog ( "alarmInfo added" );
			G.AddAlarmInfo ( dummyAlarmInfo );
		}
		else {									// 기존 알람을 수정한 경우.
			GM.DebugLog ( "alarmInfo replaced" );
		    // For an existing alarm the copied values go into the listed object, which keeps the
		    // original untouched until the user saves.
		    G.editingAlarmInfo.replaceWith ( dummyAlarmInfo );
			// 기존 알람에 edited 표시를 해 준다. Main 으로 복귀했을 경우 이미 알람이 리스트에 있기 때문에 기존 알람에 편집 내용을 적용해야 한다.
			// dummyAlarmInfo 를 직접 리스트에 추가하지 않는 이유는 알람 편집을 중단하게 되는 경우 (Back to Main or Cancel) 재편집 시 원본 값을 유지해야 하기 때문이다.
			G.editingAlarmInfo.isEdited = true;
			
			// 켜진 알람으로 되고 Main 씬에서 알람 설정을 다시 할 수 있도록...
			G.editingAlarmInfo.isAlarmEnabled = true;
			
            // null 처리.
            G.editingAlarmInfo = null;
		}
		{
			// Flags the alarm list for rescheduling after a save.
			G.needToCheckAlarm = true;
		}
	}
	
	void showDeleteAlarmConfirmDialog () {
		Localization l = Localization.instance;
		NativeAlertDialog.showAlertDialog ( 
			l.Get ( "SETUP_ALARM_DELETE_DIALOG_TITLE" ),
			l.Get ( "SETUP_ALARM_DELETE_DIALOG_DESCRIPTION" ),
			l.Get ( "SETUP_ALARM_DELETE_DIALOG_BUTTON1" ),
			l.Get ( "SETUP_ALARM_DELETE_DIALOG_BUTTON2" ),
			NativeAlertDialogCallback );
	}
	
	void NativeAlertDialogCallback ( int index ) {
		// Delete alarm
		if ( index == 0 ) {
			deleteAlarm ();
			saveStageSaveData ();
			goToMain ();
		}
	}
	
	void deleteAlarm () {
		if ( G.editingAlarmInfo != null ) {
			G.RemoveAlarmInfo ( G.editingAlarmInfo );
		}
	}
	
	void showDial () {
		Rect r = new Rect ( 0.0f, 0.0f, 200.0f, 200.0f );
		
		NativePicker.Instance.ShowTimePicker ( r, dummyAlarmInfo.setAlarmTime.ToDateTime (), dialCallback );
	}
	
	void dialCallback ( long time ) {
		GM.DebugLog ( "time: " + time );
		
		// time 은 platform 의 local time mircoseconds 이다.
		DateTime date = NativePicker.ConvertToDateTime ( time );
	    GM.DebugLog ( string.Format ( "localtime: {0}", date.ToLocalTime () ) );
	    GM.DebugLog ( string.Format ( "{0}:{1}:{2}", date.Hour, date.Minute, date.Second ) );
			
		// 시간/분을 치환한다.
		amPmLabel.text = ( ( date.Hour < 12 ) ? ( "AM" ) : ( "PM" ) );
		
		// Converts the 24-hour picker result to 12-hour form: hour 0 becomes 12 AM, hour 13
		// becomes 01 PM, and hour 12 stays 12 PM.
		if ( date.Hour == 0 ) {
			hourLabel.text = "12";
		}
		else if ( date.Hour > 12 ) {
			hourLabel.text = ( date.Hour - 12 ).ToString ( "D2" );
		}
		else {
			hourLabel.text = date.Hour.ToString ( "D2" );
		}

		minuteLabel.text = date.Minute.ToString ( "D2" );
		
		// 시간/분을 저장한다.
		dummyAlarmInfo.setAlarmTime.amPm = amPmLabel.text;
		dummyAlarmInfo.setAlarmTime.hour = int.Parse ( hourLabel.text );
		dummyAlarmInfo.setAlarmTime.minute = int.Parse ( minuteLabel.text );
	}
	
	void saveStageSaveData () {
		G.save ();
	}
	
	void vibrate () {
		if ( G.lastActivatedAlarmInfo.vibrate ) {
			Handheld.Vibrate ();
		}
	}
	
	void playAlarmSound () {
		// disable survival main bgm if survival mode is active.
		G.survivalMainBGMOff ();
		
		if ( G.lastActivatedAlarmInfo.sound ) {
			AudioSource alarmSound = GetComponent<AudioSource> ();
			alarmSound.volume = 1.0f;
			
			// Get client volume and set volume
			G.lastActivatedAlarmInfo.clientVolume = AndroidManager.getInstance ().getClientVolumeAndSetVolume ( G.lastActivatedAlarmInfo.volume );
			
			alarmSound.Play ();
		}
	}
	
	void allDaysCheck () {
		// The flag is cleared before the preset is applied, so days picked earlier do not remain
		// alongside it.
		dummyAlarmInfo.repeatDayFlag = 0;
		dummyAlarmInfo.setRepeatDays ( new int [] { (int)DayOfWeek.Sunday, (int)DayOfWeek.Monday, (int)DayOfWeek.Tuesday, (int)DayOfWeek.Wednesday, (int)DayOfWeek.Thursday, (int)DayOfWeek.Friday, (int)DayOfWeek.Saturday } );

		updateRepeatDayButtons ();
	}

	void weekDaysCheck () {
		dummyAlarmInfo.repeatDayFlag = 0;
		dummyAlarmInfo.repeatWeekDays ();
		
		updateRepeatDayButtons ();
	}

	void weekendsCheck () {
		dummyAlarmInfo.repeatDayFlag = 0;
		dummyAlarmInfo.repeatWeekends ();
		
		updateRepeatDayButtons ();
	}

	/*
	 * Update repeat day button to reflect changes.
	 */
	void updateRepeatDayButtons () {
		for ( int i = 0 ; i < 7 ; i ++ ) {
			GM.DebugLog ( "update repeatday button: " + i + ", " + dummyAlarmInfo.isRepeatDay ( i ) );

			dayItems [ i ].setData ( dummyAlarmInfo, i, true );
		}
	}
	
	/* We can't just see repeat input things isChanged ==> (make repeatMode == other) ['other' means none of all days, weekdays or weekends]
	 * because of android back button. So whenever backtoAlarmSettingScene () be reloaded, we shuold check repeat input data
	 * and adjust radio to check right input value that is in database.
	 */
	/*
	 * Update repeat day radio toggles to reflect changes.
	 */
	public void updateRadios () {
		List<int> repeatDays = dummyAlarmInfo.getRepeatDays ();
		
		if ( repeatDays.Count == 7 ) {
			allDaysToggle.value = true;
			weekDaysToggle.value = false;
			weekendsToggle.value = false;
		}
		else if ( repeatDays.Count == 5 && dummyAlarmInfo.isRepeatDays ( new int [] { 1, 2, 3, 4, 5 } ) ) {
			allDaysToggle.value = false;
			weekDaysToggle.value = true;
			weekendsToggle.value = false;
		}
		else if ( repeatDays.Count == 2 && dummyAlarmInfo.isRepeatDays ( new int [] { 0, 6 } ) ) {
			allDaysToggle.value = false;
			weekDaysToggle.value = false;
			weekendsToggle.value = true;
		}
		else {
			// The dummy toggle takes the radio group's selection so that none of the three presets
			// shows as checked.
			dummyToggle.value = true;
			allDaysToggle.value = false;
			weekDaysToggle.value = false;
			weekendsToggle.value = false;
		}
	}
	
	// 임시 조작용 alarmInfo 객체 직렬화/역직렬화
	void saveSerializedAlarmInfo ( ZombieAlarm.AlarmInfo dummyAlarmInfo ) {
		string serializedObj = JsonConvert.SerializeObject ( dummyAlarmInfo );
		
		// Save
		PlayerPrefs.SetString ( "dummyAlarmInfo", serializedObj );
	}
	
	ZombieAlarm.AlarmInfo getDeserializedAlarmInfo () {
		// With no stored working copy this returns null, and Start then clones or creates the
		// alarm instead.
		string serializedObj = PlayerPrefs.GetString ( "dummyAlarmInfo", null );
		if ( serializedObj == null ) {
			return null;
		}
		else {
			return JsonConvert.DeserializeObject<ZombieAlarm.AlarmInfo> ( serializedObj );
		}
	}

	// Check if alarm setting has been modified, and then
	// rollback if not.
	void rollbackRepeatDaysFlag () {
		if ( G.editingAlarmInfo != null ) {
			dummyAlarmInfo.repeatDayFlag = G.editingAlarmInfo.repeatDayFlag;
		}
		else {
			dummyAlarmInfo.repeatDayFlag = 0;
		}
	}
	
	/********** Scene transition functions **********/
	void backToAlarmSettingScene () {
		saveSerializedAlarmInfo ( dummyAlarmInfo );
		G.loadScene ( "AlarmSetting", false, true );
	}
	
	void goToAlarmRepeatDaySettingScene () {
		saveSerializedAlarmInfo ( dummyAlarmInfo );
		G.loadScene ( "AlarmRepeatDaySetting", false, true );
	}
	
	void goToMain () {
		// Delete editing alarmInfo
		PlayerPrefs.DeleteKey ( "dummyAlarmInfo" );
		G.editingAlarmInfo = null;
		
		G.loadScene ( "Main", false, false );
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Alarm information for 1 alarm.
/// 알람 정보
/// </summary>
namespace ZombieAlarm
{
	/// <summary>
	/// Holds one alarm's settings plus its booked system wake-ups; the UTC times use
	/// DateTime.MinValue.ToUniversalTime() as the "not set" value, so every check and reset must
	/// compare against that same expression.
	/// </summary>
	public class AlarmInfo
	{
		/// <summary>
		/// Not read by any code in this class.
		/// </summary>
		private const int alarmDuration = 600;

		public AlarmInfo()
		{
			setAlarmTime = new Alarm();

			// 초기값 세팅
			snoozeRequestTime = DateTime.MinValue.ToUniversalTime();
			// Starting at the sentinel makes isNormalAlarmTimeSet and isSnoozeAlarmTimeSet false
			// until a real time is stored, so register calls return early.
			normalAlarmTime = DateTime.MinValue.ToUniversalTime();
			snoozeAlarmTime = DateTime.MinValue.ToUniversalTime();

			// setAlarmTime must exist before this call, because the defaults are written into it.
			resetToDefaultValues();
		}

		// 수정할 경우 마이그레이션 잊지 말것
		// ios 저장호환성 때문에 필드명, 타입 변경 금지(프로퍼티는 가능)
		// 항목 추가, 수정시 마이그레이션 필요.

		#region 변수
		public DateTime snoozeRequestTime { get; set; }		// 스누즈 버튼을 눌렀을 때의 시간. DateTime.MinValue 이면 Alarm 발생 혹은 눌러지지 않은 경우. DateTime.Utc로 저장 아직 지원X
		public DateTime normalAlarmTime { get; set; }		// 알람의 유니버셜 타임. DateTime.MinValue 이면  Alarm 발생 혹은 눌러지지 않은 경우 DateTime.Utc로 저장
		public DateTime snoozeAlarmTime { get; set; }		// 스누즈의 유니버셜 타임. DateTime.MinValue 이면 스누즈 상황이 아님. DateTime.Utc로 저장
		public string normalAlarmSystemKey { get; set; }  	// 시스템에 등록된 알람 키
		public string snoozeAlarmSystemKey { get; set; }  	// 시스템에 등록된 스누즈 키

        public Alarm setAlarmTime { get; set; }	        // 알람 세팅 시간(24시 형식)

        /// <summary>
        /// 알람이 설정되어있는지
        /// </summary>
        public bool isAlarmEnabled { get; set; }

        public bool isEdited { get; set; }

        /// <summary>
        /// 현재 알람이 스누즈중인지 알람만 온상태인지
        /// 경우에 따라 알람 설정이 바뀌어도 on & snooze 인 상태일 수 있음.
        /// </summary>
        public bool isSnoozing()
        {
            // True while either a snooze ring time or a snooze request time is set, even if the
            // alarm itself has been switched off.
            return isSnoozeAlarmTimeSet();
        }


        /// <summary>
        /// 스누즈를 설정
        /// </summary>
        public void snooze()
        {
            snoozeRequestTime = DateTime.UtcNow;
        }

        /// <summary>
        /// 스누즈 취소
        /// </summary>
        public void cancelSnooze()
        {
            // Clears only the snooze ring time; snoozeRequestTime stays as it was, so isSnoozing
            // can remain true until resetSnoozeRequestTime runs.
            if (isSnoozeAlarmTimeSet())
                resetSnoozeTime();

            if (snoozeAlarmSystemKey != null)
                unregisterSnoozeFromSystem();

            // A one-shot alarm (no repeat days) is switched off when its snooze is cancelled; a
            // repeating alarm stays on for its next weekday.
            if (repeatDayFlag == 0)
                isAlarmEnabled = false;
        }

        /// <summary>
        /// 스누즈 분
        /// </summary>
        public int snoozeMinute { get; set; }

        /// <summary>
        /// 진동을 사용하는지
        /// </summary>
        public bool vibrate { get; set; }

        /// <summary>
        /// 소리를 사용하는지
        /// </summary>
        public bool sound { get; set; }

        /// <summary>
        /// 볼륨 조절
        /// </summary>
        public float volume { get; set; }

        /// <summary>
        /// 주 반복 날짜.
        /// 일,월,화,수,목,금,토를 7bit로 비트마스킹한 정수
        /// </summary>
        public int repeatDayFlag { get; set; }

        /// <summary>
        /// Get repeat 정보
        /// </summary>
        /// <returns>(0:Sun, 1:Mon, 2:Tue, 3:Wed, 4:Thu, 5:Fri, 6:Sat)</returns>
        public List<int> getRepeatDays()
        {
            List<int> days = new List<int>();

            for (int i = 0; i < 7; ++i)
            {
                // Bit i is weekday i counted from Sunday, e.g. Mon and Wed give flag 0b0001010 =
                // 10.
                if ((repeatDayFlag & (1 << i)) > 0)
                    days.Add(i);
            }

            return days;
        }

        /// <summary>
        /// Set repeat 정보
        /// </summary>
        /// <returns>(0:Sun, 1:Mon, 2:Tue, 3:Wed, 4:Thu, 5:Fri, 6:Sat)</returns>
        public void setRepeatDays(List<int> repeatDays)
        {
            int flag = 0;

            if (repeatDays != null)
            {
                foreach (int day in repeatDays)
                {
                    // Values outside 0..6 are ignored, so the flag never holds bits above 6; a
                    // null list gives 0, meaning no repeat.
                    if (day >= 0 && day < 7)
                        flag |= 1 << (day % 32);
                }
            }

            // Replaces the whole mask instead of adding to it.
            repeatDayFlag = flag;
        }

        /// <summary>
        /// Set repeat 정보
        /// </summary>
        /// <returns>(0:Sun, 1:Mon, 2:Tue, 3:Wed, 4:Thu, 5:Fri, 6:Sat)</returns>
        public void setRepeatDays(params int[] repeatDays)
        {
            setRepeatDays(new List<int>(repeatDays));
        }

        /// <summary>
        /// 매주 해당 요일에 알람 울리게 하기.
        /// </summary>
        /// <param name="dayFromSunday">(0:Sun, 1:Mon, 2:Tue, 3:Wed, 4:Thu, 5:Fri, 6:Sat)</param>
        public bool isRepeatDay(int dayFromSunday)
        {
            // No range check: 7 or more tests a bit that setRepeatDays never sets and returns
            // false.
            if ((repeatDayFlag & (1 << dayFromSunday)) > 0)
                return true;

            return false;
        }

        /// <summary>
        /// 매주 해당 요일에 알람 울리게 하기.
        /// </summary>
        /// <param name="dayFromSundays">(0:Sun, 1:Mon, 2:Tue, 3:Wed, 4:Thu, 5:Fri, 6:Sat)</param>
        public bool isRepeatDays(params int[] dayFromSundays)
        {
            bool allTrue = true;

            // An empty argument list returns true.
            foreach (int day in dayFromSundays)
            {
                if (!isRepeatDay(day))
                    allTrue = false;
            }

            return allTrue;
        }

        /// <summary>
        /// 주말마다 알람 울리게 설정
        /// </summary>
        public void repeatWeekends()
        {
            repeatDayFlag = 0;
            setRepeatDays(0, 6);
        }

        /// <summary>
        /// 주중마다 알람 울리게 설정
        /// </summary>
        public void repeatWeekDays()
        {
            repeatDayFlag = 0;
            setRepeatDays(1, 2, 3, 4, 5);
        }

        /// <summary>
        /// 클라이언트 볼륨
        /// </summary>
        public int clientVolume { get; set; }

        public Single ios_clientVolume { get; set; }
        #endregion

        #region 메서드

        /// <summary>
        /// 지금이 스누즈 울릴 시간인지. 편의&가독성을 위해 메서드로.
        /// </summary>
        public bool isSnoozeAlarmTimeSet()
        {
            return (snoozeAlarmTime != DateTime.MinValue.ToUniversalTime() || snoozeRequestTime != DateTime.MinValue.ToUniversalTime());
        }
        /// <summary>
        /// 스누즈 시간을 초기화. UniversalTime.MinValue와 비교하여 isSnoozeAlarmTimeSet을 처리하도록 함.
        /// </summary>
        public void resetSnoozeTime()
        {
            snoozeAlarmTime = DateTime.MinValue.ToUniversalTime();
        }

        /// <summary>
        /// 정상 알람 시간이 설정이 되었는지
        /// </summary>
        public bool isNormalAlarmTimeSet()
        {
            return normalAlarmTime != DateTime.MinValue.ToUniversalTime();
        }

        /// <summary>
        /// 정상 알람 설정 해제
        /// </summary>
        public void resetNormalAlarmTime()
        {
            normalAlarmTime = DateTime.MinValue.ToUniversalTime();
        }

        /// <summary>
        /// 스누즈 요청 시간이 설정되었는지
        /// </summary>
        public bool isSnoozeRequestTimeSet()
        {
            return snoozeRequestTime != DateTime.MinValue.ToUniversalTime();
        }

        /// <summary>
        /// 스누즈 요청 시간 해제
        /// </summary>
        public void resetSnoozeRequestTime()
        {
            snoozeRequestTime = DateTime.MinValue.ToUniversalTime();
        }

        /// <summary>
        /// 스누즈 카운터 리셋(보통 알람이 울린 이후)
        /// </summary>
        public void resetSnoozeCount()
        {
            setAlarmTime.snoozeCount = 0;
        }

        /// <summary>
        /// 이전에 있었던 알람 시간 반환
        /// </summary>
        public DateTime getPrevNormalAlarmTime()
        {
            DateTime realAlarmTime = setAlarmTime.ToDateTime();

            if (repeatDayFlag != 0)    // 반복인 경우만 체크한다.
            {
                realAlarmTime = realAlarmTime.AddDays(-1);
                // Adding 7 keeps the index non-negative; the loop below starts at the date's own
                // weekday (i % 7), so a Sunday date is checked as Sunday.
                int i = (int)realAlarmTime.DayOfWeek + 7; // 시작값, Sunday = 0

                // 이전 알람 날짜를 먼저 확인한다.(위에서 하루빼므로 같은 요일이 뽑힐수 있음)
                for (int prevIdx = i + 7; prevIdx > i; --prevIdx)
                {
                    // Walks back from yesterday's weekday toward earlier days, at most seven
                    // steps, stepping the date back one day for each weekday that is not a repeat
                    // day.
                    int idx = (prevIdx % 7);    // 인덱스

                    // 해당되는 날짜가 없을 시 일주일 뒤까지 확인한다.
                    if (isRepeatDay(idx))
                        break;
                    else
                        realAlarmTime = realAlarmTime.AddDays(-1);
                }
            }

            // A non-repeating alarm returns the set time unchanged, not the day before.
            return realAlarmTime.ToUniversalTime();
        }

        /// <summary>
        /// 다음에 올 알람 시간 반환
        /// </summary>
        public DateTime getNextNormalAlarmTime()
        {
            DateTime realAlarmTime = setAlarmTime.ToDateTime();

            if (repeatDayFlag != 0)    // 반복인 경우만 체크한다.
            {
                // Starts at the set date's own weekday; the loop steps forward a day until it
                // reaches a repeat day, so when the set date's weekday is one, the set date itself
                // is returned.
                int i = (int)realAlarmTime.DayOfWeek; // 시작값, Sunday = 0

	            // 같은 날일 경우에는 해당 시간이 지났으면 다음 요일로 넘어가야하므로 같은 요일부터 체크한다.
                for (int nextIdx = i; nextIdx < i + 7; ++nextIdx)
	            {
                    int idx = (nextIdx % 7);
                    // 해당되는 날짜가 없을 시 일주일 뒤까지 확인한다.
                    if (isRepeatDay(idx))
                        break;
                    else
                        realAlarmTime = realAlarmTime.AddDays(1);
                }
            }

            // With repeatDayFlag 0 the set time is returned as-is.
            return realAlarmTime.ToUniversalTime();
        }

        /// <summary>
        /// 다음 스누즈 시간 가져옴
        /// </summary>
        /// <returns>Local Time (사용할때 유니버셜 타임으로 돌려서 사용할것)</returns>
        public DateTime getNextSnoozeAlarmTime()
        {
            DateTime utcSnoozeAcceptedLocalTime;

            // Without a recorded snooze request the delay runs from now; e.g. a request at 07:00
            // UTC with snoozeMinute 5 gives 07:05 UTC.
            if (snoozeRequestTime == DateTime.MinValue.ToUniversalTime())
                utcSnoozeAcceptedLocalTime = DateTime.UtcNow;
            else
                utcSnoozeAcceptedLocalTime = snoozeRequestTime;

            // Both branches start from a UTC time, so the result is UTC.
            return utcSnoozeAcceptedLocalTime.AddMinutes(snoozeMinute);
        }

        /// <summary>
        /// 알람 시간에 +1일
        /// </summary>
        public void AddOneDayToNormalAlarmTime()
        {
            normalAlarmTime = normalAlarmTime.AddDays(1);
        }

        /// <summary>
        /// 디폴트 값으로 초기화.
        /// </summary>
        public void resetToDefaultValues()
        {
            isAlarmEnabled = false;

            // 알람 시간 세팅
            setAlarmTime.amPm = "AM";
            setAlarmTime.hour = 7;
            setAlarmTime.minute = 0;

            // 스누즈 시간 세팅
            snoozeMinute = 5;

            // 진동 사용
            vibrate = true;

            // 사운드 사용
            sound = true;

            // 볼륨 음량
            volume = 1;

            // 반복 여부 설정을 위한 비트 마스크
            repeatDayFlag = 0;
        }
        #endregion

        #region SystemAlarm
        /// <summary>
        /// 시스템에 알람 예약하고 Userdefault에 System alarm key 갱신
        /// </summary>
        public void registerNormalAlarmToSystem()
        {
            // Skipped while normalAlarmTime is still the sentinel.
            if (!isNormalAlarmTimeSet())
                return;

            // Drops the earlier booking first so one alarm never has two system alarms pending.
            if (normalAlarmSystemKey != null)
                unregisterAlarmFromSystem();

            // The system is given local wall-clock time text, while this class keeps UTC.
            string dateString = normalAlarmTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
			string systemAlarmKey = AndroidManager.getInstance().registerAlarm(dateString, repeatDayFlag);
			
			// On a null key the old key has already been cleared, so the alarm stays unbooked.
			if (systemAlarmKey != null)
                normalAlarmSystemKey = systemAlarmKey;
        }

        /// <summary>
        /// 알람을 시스템에서 해제
        /// </summary>
        public void unregisterAlarmFromSystem()
        {
            if (normalAlarmSystemKey == null)
                return;

	        AndroidManager.getInstance().unregisterAlarm(normalAlarmSystemKey);
            normalAlarmSystemKey = null;
        }

        /// <summary>
        /// 시스템에 스누즈 예약 및 System alarm key 갱신
        /// </summary>
        public void registerSnoozeToSystem()
        {
            if (!isSnoozeAlarmTimeSet())
                return;

            if (snoozeAlarmSystemKey != null)
                unregisterSnoozeFromSystem();

            string dateString = snoozeAlarmTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");

            // Snooze wake-ups are booked with repeat flag 0, so they ring once.
            string systemAlarmKey = AndroidManager.getInstance().registerAlarm(dateString, 0);

            if (systemAlarmKey != null)
                snoozeAlarmSystemKey = systemAlarmKey;
        }

        /// <summary>
        /// 스누즈를 시스템에서 해제
        /// </summary>
        public void unregisterSnoozeFromSystem(bool save = true)
        {
            if (snoozeAlarmSystemKey == null)
                return;

            AndroidManager.getInstance().unregisterAlarm(snoozeAlarmSystemKey);
            snoozeAlarmSystemKey = null;
        }

        /// <summary>
        /// 시스템에 예약된 알람 정보 및 스누즈 정보 삭제. System Default에서도 초기화함. 적용을 원할 시 Save 해줘야함.
        /// </summary>
        /// <returns>시스템에 예약된 기록이 있었는지</returns>
        public bool clearAlarmFromSystem()
        {
            // True if any snooze, normal time or system key was cleared; the booked system alarms
            // are cancelled as well.
            bool cleared = false;

            if (isSnoozeAlarmTimeSet())
            {
                resetSnoozeRequestTime();
                resetSnoozeTime();

                cleared = true;
            }

            if (snoozeAlarmSystemKey != null)
            {
                unregisterSnoozeFromSystem();
                cleared = true;
            }

            if (isNormalAlarmTimeSet())
            {
                resetNormalAlarmTime();

                cleared = true;
            }

            if (normalAlarmSystemKey != null)
            {
                unregisterAlarmFromSystem();
                cleared = true;
            }

            return cleared;
        }
        #endregion

        #region clone & migration
        /// <summary>
        /// setAlarmTime is copied; snoozeRequestTime is not carried over and stays at
        /// the sentinel.
        /// </summary>
        public AlarmInfo clone()
        {
            var newObject = new AlarmInfo();
            newObject.clientVolume = this.clientVolume;
            newObject.isAlarmEnabled = this.isAlarmEnabled;
            newObject.normalAlarmTime = this.normalAlarmTime;
            newObject.repeatDayFlag = this.repeatDayFlag;
            newObject.setAlarmTime = this.setAlarmTime.clone();
            newObject.snoozeAlarmTime = this.snoozeAlarmTime;
            newObject.snoozeMinute = this.snoozeMinute;
            newObject.sound = this.sound;
            newObject.vibrate = this.vibrate;
            newObject.volume = this.volume;
            newObject.normalAlarmSystemKey = this.normalAlarmSystemKey;
            newObject.snoozeAlarmSystemKey = this.snoozeAlarmSystemKey;

            return newObject;
        }

        /// <summary>
        /// Same field set as clone; snoozeRequestTime keeps this object's value.
        /// </summary>
        public void replaceWith(AlarmInfo that)
        {
            this.clientVolume = that.clientVolume;
            this.isAlarmEnabled = that.isAlarmEnabled;
            this.normalAlarmTime = that.normalAlarmTime;
            this.repeatDayFlag = that.repeatDayFlag;
            this.setAlarmTime = that.setAlarmTime;
            this.snoozeAlarmTime = that.snoozeAlarmTime;
            this.snoozeMinute = that.snoozeMinute;
            this.sound = that.sound;
            this.vibrate = that.vibrate;
            this.volume = that.volume;
            this.normalAlarmSystemKey = that.normalAlarmSystemKey;
            this.snoozeAlarmSystemKey = that.snoozeAlarmSystemKey;
        }
        #endregion
    }
}

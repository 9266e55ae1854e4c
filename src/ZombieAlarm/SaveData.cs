/*
 * Serializable save records: a SaveDatabase holds one SaveData per mode and a flag for the current
 * mode, each SaveData holds sessions, and each Session holds a list of per-stage records.
 * Statistics are never stored. Session.statistics folds a session's finished stages on every read,
 * and SaveData.statistics folds those session results in turn. Newtonsoft skips both properties
 * when writing JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 저장 데이터: 알람 모드와 서바이벌 모드가 각각 하나씩 가진다.
/// 통계는 저장된 스테이지에서 계산한다.
/// </summary>
namespace ZombieAlarm
{
	/// <summary>
	/// 알람 시간(12시 형식)과 스누즈 횟수
	/// </summary>
	public class Alarm
	{
		public string amPm;
		public int hour;
		public int minute;
		public int snoozeCount;

		/// <summary>
		/// 오늘 날짜의 알람 시각(로컬, 24시 형식)
		/// </summary>
		public DateTime ToDateTime()
		{
			// hour % 12 maps 12 to 0 before the PM offset is added: 12 AM gives 0, 12 PM gives 12
			// and 7 PM gives 19. Any amPm other than exactly "PM", null included, counts as AM.
			int hour24 = hour % 12 + (amPm == "PM" ? 12 : 0);
			return DateTime.Today.AddHours(hour24).AddMinutes(minute);
		}

		public Alarm clone()
		{
			// A shallow copy is enough because every field is a value type or an immutable string.
			return (Alarm)MemberwiseClone();
		}
	}

	public class StageStatistics
	{
		public int shootingCount;
		public int backgroundShootingCount;
		public string grade;		// null: 아직 끝나지 않은 스테이지, "x": 실패
		public int score;
		public float clearTime;
		public int killedZombieCount;
		public int wallEnergyPercent;
	}

	public class StageSaveData
	{
		public Alarm alarm = new Alarm();
		public string realDate;
		public int surviveDays;
		public StageStatistics stageStatistics = new StageStatistics();
	}

	public class SessionStatistics
	{
		public int score;
		public int killedZombieCount;
		public int shootingCount;
		public float clearTime;
		public string grade;
		public int surviveDays;
	}

	public class Session
	{
		/// <summary>
		/// A grade's index in this string is its numeric value: x=0, c=1, b=2, a=3.
		/// </summary>
		private const string grades = "xcba";

		public List<StageSaveData> stageSaveDatas = new List<StageSaveData>();
		public bool sharedOnFacebook;
		public bool scoreUploaded;

		/// <summary>
		/// 끝난(등급이 있는) 스테이지의 합계. 살아남은 날은 클리어한 스테이지 수, 등급은 등급의 평균.
		/// </summary>
		[JsonIgnore]
		public SessionStatistics statistics
		{
			get
			{
				SessionStatistics s = new SessionStatistics();
				int gradeSum = 0;
				int graded = 0;
				foreach (StageSaveData stage in stageSaveDatas)
				{
					StageStatistics st = stage.stageStatistics;
					if (st.grade == null)
						continue;
					s.score += st.score;
					s.killedZombieCount += st.killedZombieCount;
					s.shootingCount += st.shootingCount;
					s.clearTime += st.clearTime;
					// A failed stage ("x") still adds to the sums and to the grade average, but
					// not to surviveDays.
					if (st.grade != "x")
						s.surviveDays++;
					gradeSum += grades.IndexOf(st.grade);
					graded++;
				}
				// Math.Round rounds a midpoint to even. Grades a and b average 2.5 and give "b",
				// and grades a and c average 2 and also give "b". With no finished stage the grade
				// is empty.
				s.grade = graded == 0 ? string.Empty : grades[(int)Math.Round((double)gradeSum / graded)].ToString();
				return s;
			}
		}
	}

	public class Unlock
	{
		public int index;
		public string date;
		public bool isNew;
	}

	public class Statistics
	{
		public int longestSurviveDay;
		public int totalSurviveDay;
		public int shootingCount;
		public int highScore;
	}

	/// <summary>
	/// 리더보드에 마지막으로 입력한 이름과 나라
	/// </summary>
	public class LeaderboardInput
	{
		public string lastInputName;
		public string lastInputCountryCode;
	}

	public class SaveData
	{
		public List<AlarmInfo> alarmInfos = new List<AlarmInfo>();
		public List<Session> sessions = new List<Session>();
		public List<Unlock> unlockedMovies = new List<Unlock>();
		public int bestScore;
		public int bestScoreAcquisitionSurvivalDay;
		public int prevBestScore;
		public int prevBestScoreAcquisitionSurvivalDay;
		public LeaderboardInput leaderboard = new LeaderboardInput();

		[JsonIgnore]
		public Statistics statistics
		{
			get
			{
				Statistics s = new Statistics();
				foreach (Session session in sessions)
				{
					SessionStatistics ss = session.statistics;
					// highScore is the best session total, not the best single stage.
					// longestSurviveDay is the most stages cleared in one session.
					s.longestSurviveDay = Math.Max(s.longestSurviveDay, ss.surviveDays);
					s.totalSurviveDay += ss.surviveDays;
					s.shootingCount += ss.shootingCount;
					s.highScore = Math.Max(s.highScore, ss.score);
				}
				return s;
			}
		}
	}

	/// <summary>
	/// 두 모드의 저장 데이터와 지금 모드
	/// </summary>
	public class SaveDatabase
	{
		public SaveData normalSaveData = new SaveData();
		public SaveData survivalSaveData = new SaveData();
		public bool isSurvival;
	}
}

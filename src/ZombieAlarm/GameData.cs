/*
 * Plain data classes with public fields, filled by Newtonsoft.Json from the GameData and
 * CountryFlags resources in GM.Start. GM indexes firearms and boosterDialogs by firearm type and
 * stages by survive days capped at the last entry, and it stops movie unlocks at the movies count.
 */
using System.Collections.Generic;

/// <summary>
/// 게임 데이터(Resources/GameData.json)와 나라 국기, 부스터
/// </summary>
namespace ZombieAlarm
{
	/// <summary>
	/// 언어별 문자열. dialog 는 영어가 없으면 한국어를 돌려준다.
	/// </summary>
	public class LocalizeString
	{
		public string kr;
		public string en;

		public string dialog
		{
			// An empty en falls back too: with en "" and kr set, kr is returned.
			get { return string.IsNullOrEmpty(en) ? kr : en; }
		}
	}

	public class Firearm
	{
		public int type;
		public int attackPower;
		public float perSecondShootNumber;
		public int maxBullet;
		public string attackClipName;
		public string idleClipName;
		public string shotClipName;
		public string missClipName;
		public string beforeImageName;
		public string afterImageName;
	}

	public class ZombieData
	{
		public int hp;
		public int minSpeed;
		public int maxSpeed;
		public int attackPower;
	}

	public class CorrectionValue
	{
		public int maxWallEnergy;
		public float accuracyCorrectionValue;
		public float wallEnergyCorrectionValue;
		public float dayCorrectionValue;
		public int snoozePenalty;
	}

	public class StageGameData
	{
		public int stageZombieCount;
		public int insideSpawnRatio;	// 1/10 단위
		public string backgroundName;
		/// <summary>
		/// Passed to makeBooster, so it has to be a valid index into both firearms and
		/// boosterDialogs.
		/// </summary>
		public int boosterType;
		public int normalZombieCount;
		public int helmetZombieCount;
		public int butcherZombieCount;
		public int dogZombieCount;
		public int swazZombieCount;
		public int shepherdZombieCount;
		public int bossZombieCount;
		public int fooZombieCount;
		public int barZombieCount;
	}

	public class Movie
	{
		public LocalizeString title;
		public LocalizeString director;
		public LocalizeString actor;
		public LocalizeString description;
		public LocalizeString url;
	}

	public class Story
	{
		public LocalizeString title;
		public LocalizeString chapter;
	}

	public class GameData
	{
		public List<Firearm> firearms;
		public List<ZombieData> zombies;
		public CorrectionValue correctionValue;
		public List<LocalizeString> tutorialDialogs;
		public List<LocalizeString> boosterDialogs;	// 부스터 종류별
		public List<StageGameData> stages;
		public List<Movie> movies;
		public List<Story> stories;
	}

	/// <summary>
	/// 이번 스테이지의 부스터
	/// </summary>
	public class Booster
	{
		/// <summary>
		/// Filled by GM.makeBooster: firearm and dialog are the entries at firearmType.
		/// </summary>
		public int firearmType;
		public Firearm firearm;
		public LocalizeString dialog;
	}

	public class CountryFlag
	{
		/// <summary>
		/// Compared by exact string match in GM.getCountryFlag.
		/// </summary>
		public string countryCode;
		public string countryName;
		public string spriteName;
	}

	public class Score
	{
		public int ranking;
		public string countryCode;
		public string displayName;
		public int survivalDay;
		public int survivalSecond;
		public int score;
	}

	public class ScoreResult
	{
		public string result;
		public List<Score> scores;
		public Score bestscore;
	}
}

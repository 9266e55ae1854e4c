/*
 * Runs one shooting stage. Start calls Setting, which reads stage and firearm data from GM,
 * shuffles five spawn lanes and a pool of zombie type ids, and copies zombie stats and wall energy
 * into the GameManager PlayMaker FSM. Start then begins the countTime loop, which keeps
 * re-enabling the firearm. FixedUpdate drains the FSM's wallEnergy by the static
 * zombiesAttackPower. When it reaches zero, the stage either shows the game-over dialog with a
 * wall-clock deadline or fails at once. Spawn, ShootFirearm, BoosterOn, clearStage, snooze and the
 * tutorial methods have no callers in this class, so they serve as entry points for other
 * components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SetStage : MonoBehaviour {
	
	public GameObject gameOverDialog;
	public GameObject snoozeButton;
	
	/// <summary>
	/// Wall-clock deadline set when the game-over dialog opens. Update compares System.DateTime.Now
	/// against it, so it does not depend on Time.timeScale.
	/// </summary>
	private System.DateTime limitTime;
	/// <summary>
	/// Set once in FixedUpdate when wallEnergy first reaches zero. It arms the deadline check in
	/// Update and stops FixedUpdate from opening the dialog again.
	/// </summary>
	private bool isGameOver = false;
	
	/// <summary>
	/// Static, so other scripts can change it. FixedUpdate subtracts it from wallEnergy every
	/// physics step, and this class only resets it to 0, in Setting and OnDestroy.
	/// </summary>
	public static int zombiesAttackPower;
	
	/// <summary>
	/// Minutes, passed to AddMinutes, that the game-over dialog stays up before Update calls
	/// failureStage.
	/// </summary>
	const int LIMIT_TIME = 10;
	/// <summary>
	/// Type ids used as indexes into G.gameData.zombies and as the values stored in
	/// randomZombiePool and ZombieAction.type.
	/// </summary>
	const int NORMAL_ZOMBIE = 0;
	const int HELMET_ZOMBIE = 1;
	const int BUTCHER_ZOMBIE = 2;
	const int DOG_ZOMBIE = 3;
	const int SWAZ_ZOMBIE = 4;
	const int SHEPHERD_ZOMBIE = 5;
	const int BOSS_ZOMBIE = 6;
	const int FOO_ZOMBIE = 7;
	const int BAR_ZOMBIE = 8;
	
	private GameObject gameManager;
	private PlayMakerFSM gameManagerFSM;
	
	private GameObject zombieSpawner;
	private PlayMakerFSM zombieSpawnerFSM;
	
	private AudioClip defaultAudioClip;
	private AudioClip boosterAudioClip;
	
	private GM G;
	/// <summary>
	/// Fraction of the stage's zombies that Spawn places inside the field. The stage data holds it
	/// in tenths.
	/// </summary>
	private float insideSpawnRatio;
	private int insideSpawnCount;
	/// <summary>
	/// Holds one boxed int type id per zombie of the stage, in shuffled order. Spawn reads entry i
	/// for the i-th zombie, so the pool needs at least stageZombieCount entries.
	/// </summary>
	private ArrayList randomZombiePool = new ArrayList();
	
	private GameObject background;
	private GameObject topBackground;
	private GameObject bottomBackground;
	
	private GameObject hero;
	private tk2dSpriteAnimator heroAnimator;
	
	/// <summary>
	/// Five lane y values, shuffled once per stage. Spawners pick lane i%5, so consecutive zombies
	/// cycle through all five lanes before any lane repeats.
	/// </summary>
	private ArrayList preSetPositionY;
	private int maxWallEnergy;
	
	/// <summary>
	/// Keeps the player's own booster firearm type while the tutorial swaps in firearms[2]. It is
	/// static, so its value does not depend on this instance.
	/// </summary>
	public static int tempFirearmType;
	
	public AlarmSetting alarmSetting;
	
	private void Setting()
	{
		// G must be assigned first, because every later step and most other methods read GM
		// through it.
		G = GM.Instance;
		
		G.survivalMainBGMOff();
		
		// Outside survival mode, and only when an alarm has been activated, the stage save records
		// that alarm's time and the current real date.
		if(G.lastActivatedAlarmInfo != null && !GM.db.isSurvival)
		{
			G.stageSaveData.alarm = G.lastActivatedAlarmInfo.setAlarmTime;
			G.stageSaveData.realDate = G.getRealDate();
		}
		
		// The bullet count comes from the booster firearm, while the hero starts with firearms[0].
		// Bullets are only consumed while the booster flag is on.
		G.currentBullet = G.booster.firearm.maxBullet;
		G.currentFirearm = G.gameData.firearms[0];

		gameManager = GameObject.Find("GameManager");
		gameManagerFSM = gameManager.GetComponent<PlayMakerFSM>();
		
		hero = GameObject.Find("Hero");
		heroAnimator = hero.GetComponent<tk2dSpriteAnimator>();
		GM.DebugLog("hero animator: " + heroAnimator);
		
		preSetPositionY = new ArrayList();
		preSetPositionY.Add(90);
		preSetPositionY.Add(-10);	
		preSetPositionY.Add(-110);
		preSetPositionY.Add(-210);
		preSetPositionY.Add(-310);
		// Shuffling once here fixes the lane order for both Spawn and tutorialSpawn.
		preSetPositionY = RandomSort(preSetPositionY);
		
		background = GameObject.Find("Background");
		topBackground = GameObject.Find("TopBackground");
		bottomBackground = GameObject.Find("BottomBackground");
		
		zombieSpawner = GameObject.Find("ZombieSpawner");
		zombieSpawnerFSM = zombieSpawner.GetComponent<PlayMakerFSM>();
		
		// Example: insideSpawnRatio 3 and stageZombieCount 20 give 0.3 * 20 = 6 zombies inside.
		// Mathf.RoundToInt rounds halves to even, so 0.5 * 5 = 2.5 gives 2.
		insideSpawnRatio = G.stageGameData.insideSpawnRatio / 10f;
		insideSpawnCount = Mathf.RoundToInt(G.stageGameData.stageZombieCount * insideSpawnRatio);
		
		maxWallEnergy = G.gameData.correctionValue.maxWallEnergy;
		
		// Each loop appends one id per zombie of that type. For example, 3 normal and 2 dog
		// zombies give [0,0,0,3,3] before shuffling.
		for(int i=0; i<G.stageGameData.normalZombieCount; i++)
			randomZombiePool.Add(NORMAL_ZOMBIE);
		for(int i=0; i<G.stageGameData.helmetZombieCount; i++)
			randomZombiePool.Add(HELMET_ZOMBIE);
		for(int i=0; i<G.stageGameData.butcherZombieCount; i++)
			randomZombiePool.Add(BUTCHER_ZOMBIE);
		for(int i=0; i<G.stageGameData.dogZombieCount; i++)
			randomZombiePool.Add(DOG_ZOMBIE);
		for(int i=0; i<G.stageGameData.swazZombieCount; i++)
			randomZombiePool.Add(SWAZ_ZOMBIE);
		for(int i=0; i<G.stageGameData.shepherdZombieCount; i++)
			randomZombiePool.Add(SHEPHERD_ZOMBIE);
		for(int i=0; i<G.stageGameData.bossZombieCount; i++)
			randomZombiePool.Add(BOSS_ZOMBIE);
		for(int i=0; i<G.stageGameData.fooZombieCount; i++)
			randomZombiePool.Add(FOO_ZOMBIE);
		for(int i=0; i<G.stageGameData.barZombieCount; i++)
			randomZombiePool.Add(BAR_ZOMBIE);
		
		randomZombiePool = RandomSort(randomZombiePool);
		
		defaultAudioClip = Resources.Load("Sounds/Game/Gun/pistol") as AudioClip;
		// Only booster types 1 and 2 load a clip here. For any other type, boosterAudioClip stays
		// null until tutorialBoosterSetting loads one.
		if(G.booster.firearmType == 1)
			boosterAudioClip = Resources.Load("Sounds/Game/Gun/SG1") as AudioClip;
		else if(G.booster.firearmType == 2)
			boosterAudioClip = Resources.Load("Sounds/Game/Gun/mg_4") as AudioClip;
		
		// The FSM receives the firearm's attack power negated, e.g. 30 becomes -30. setHeroFirearm
		// stores it the same way.
		int attackPower = G.currentFirearm.attackPower * -1;
		// Cleared so FixedUpdate drains nothing left over from a previous stage.
		zombiesAttackPower = 0;
		
		// From here on, stats are copied into named FSM variables. Each name must match a variable
		// declared in the GameManager FSM.
		gameManagerFSM.FsmVariables.GetFsmInt("firearmAttackPower").Value = attackPower;
		gameManagerFSM.FsmVariables.GetFsmInt("firearmType").Value = G.currentFirearm.type;
		
		gameManagerFSM.FsmVariables.GetFsmInt("stageZombieCount").Value = G.stageGameData.stageZombieCount;
		gameManagerFSM.FsmVariables.GetFsmInt("wallEnergy").Value = maxWallEnergy;
		
		gameManagerFSM.FsmVariables.GetFsmInt("normalZombieHP").Value = G.gameData.zombies[NORMAL_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("normalZombieMinSpeed").Value = G.gameData.zombies[NORMAL_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("normalZombieMaxSpeed").Value = G.gameData.zombies[NORMAL_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("normalZombieAttackPower").Value = G.gameData.zombies[NORMAL_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("helmetZombieHP").Value = G.gameData.zombies[HELMET_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("helmetZombieMinSpeed").Value = G.gameData.zombies[HELMET_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("helmetZombieMaxSpeed").Value = G.gameData.zombies[HELMET_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("helmetZombieAttackPower").Value = G.gameData.zombies[HELMET_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("butcherZombieHP").Value = G.gameData.zombies[BUTCHER_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("butcherZombieMinSpeed").Value = G.gameData.zombies[BUTCHER_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("butcherZombieMaxSpeed").Value = G.gameData.zombies[BUTCHER_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("butcherZombieAttackPower").Value = G.gameData.zombies[BUTCHER_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("dogZombieHP").Value = G.gameData.zombies[DOG_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("dogZombieMinSpeed").Value = G.gameData.zombies[DOG_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("dogZombieMaxSpeed").Value = G.gameData.zombies[DOG_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("dogZombieAttackPower").Value = G.gameData.zombies[DOG_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("swazZombieHP").Value = G.gameData.zombies[SWAZ_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("swazZombieMinSpeed").Value = G.gameData.zombies[SWAZ_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("swazZombieMaxSpeed").Value = G.gameData.zombies[SWAZ_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("swazZombieAttackPower").Value = G.gameData.zombies[SWAZ_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("shepherdZombieHP").Value = G.gameData.zombies[SHEPHERD_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("shepherdZombieMinSpeed").Value = G.gameData.zombies[SHEPHERD_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("shepherdZombieMaxSpeed").Value = G.gameData.zombies[SHEPHERD_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("shepherdZombieAttackPower").Value = G.gameData.zombies[SHEPHERD_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("bossZombieHP").Value = G.gameData.zombies[BOSS_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("bossZombieMinSpeed").Value = G.gameData.zombies[BOSS_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("bossZombieMaxSpeed").Value = G.gameData.zombies[BOSS_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("bossZombieAttackPower").Value = G.gameData.zombies[BOSS_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("fooZombieHP").Value = G.gameData.zombies[FOO_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("fooZombieMinSpeed").Value = G.gameData.zombies[FOO_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("fooZombieMaxSpeed").Value = G.gameData.zombies[FOO_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("fooZombieAttackPower").Value = G.gameData.zombies[FOO_ZOMBIE].attackPower;
		
		gameManagerFSM.FsmVariables.GetFsmInt("barZombieHP").Value = G.gameData.zombies[BAR_ZOMBIE].hp;
		gameManagerFSM.FsmVariables.GetFsmInt("barZombieMinSpeed").Value = G.gameData.zombies[BAR_ZOMBIE].minSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("barZombieMaxSpeed").Value = G.gameData.zombies[BAR_ZOMBIE].maxSpeed;
		gameManagerFSM.FsmVariables.GetFsmInt("barZombieAttackPower").Value = G.gameData.zombies[BAR_ZOMBIE].attackPower;
	}
	// Use this for initialization
	void Start () {
		Setting();
		// Setting must finish first, because countTime reads G.currentFirearm and gameManagerFSM.
		StartCoroutine(countTime());
	}
	
	void Update()
	{
		// The deadline only counts once the wall has fallen and the dialog is up. After Now passes
		// limitTime, failureStage is called on every frame, since isGameOver stays true.
		if(isGameOver)
		{
			System.DateTime now = System.DateTime.Now;
			
			if(now >= limitTime)
			{
				failureStage();
			}
		}
	}
	
	void FixedUpdate()
	{
		// Runs every physics step, so the drain rate depends on the fixed timestep. At 50 steps
		// per second with zombiesAttackPower 2, wallEnergy falls by 100 per second.
		gameManagerFSM.FsmVariables.GetFsmInt("wallEnergy").Value -= zombiesAttackPower;
		
		{
			// The isGameOver check makes this branch run only once. Energy is clamped to 0 so the
			// FSM never holds a negative value.
			if(gameManagerFSM.FsmVariables.GetFsmInt("wallEnergy").Value <= 0 && isGameOver == false)
			{
				gameManagerFSM.FsmVariables.GetFsmInt("wallEnergy").Value = 0;
				isGameOver = true;
				
				// If either dialog object is missing, there is no snooze option and the stage
				// fails immediately. Otherwise the snooze button is hidden and the player has
				// LIMIT_TIME minutes before Update fails the stage.
				if(gameOverDialog != null && snoozeButton != null)
				{
					gameOverDialog.SetActive(true);
					snoozeButton.SetActive(false);
					limitTime = System.DateTime.Now.AddMinutes(LIMIT_TIME);
				}
				else
				{
					failureStage();
				}
			}
		}
	}
	
	/// <summary>
	/// Re-arms the firearm after each shot. It sets isEnabledFirearm, waits 1 /
	/// perSecondShootNumber seconds (4 shots per second gives 0.25 s), then starts a new copy of
	/// itself. The delay is read on each pass, so a booster firearm's rate applies from the next
	/// cycle on.
	/// </summary>
	IEnumerator countTime () {
		gameManagerFSM.FsmVariables.GetFsmBool("isEnabledFirearm").Value = true;
		yield return new WaitForSeconds(1.0f / G.currentFirearm.perSecondShootNumber);
		StartCoroutine(countTime());
	}
	
	/// <summary>
	/// Places every zombie of the stage in one call. The first insideSpawnCount pool entries go
	/// inside the field; the rest go off to the right at x 650 to 799.
	/// </summary>
	void Spawn () {
		// The Tutorial scene keeps its own background. Every other scene first loads the stage's
		// named background.
		if(!Application.loadedLevelName.Equals("Tutorial"))
			SetBackground(G.stageGameData.backgroundName);
		
		int zombieType;
		int posX;
		int posY;
		int posZ;
		
		for(int i=0; i<insideSpawnCount; i++)
		{
			zombieType = (int)randomZombiePool[i];
			if(zombieType == DOG_ZOMBIE || zombieType == SHEPHERD_ZOMBIE)
			{
				// Dogs and shepherds inside the field always start at x 450, since both bounds are
				// 450. CreateZombie gives them no target position.
				posX = Random.Range(450, 450);
				posY = (int)preSetPositionY[i%5];
				posZ = (int)preSetPositionY[i%5] + i;
			}
			else if(zombieType == BOSS_ZOMBIE)
			{
				// Boss zombies always appear at the same fixed point, whichever loop places them.
				posX = 60;
				posY = -250;
				posZ = -250;
			}
			else
			{
				// The first five inside zombies, one per lane, start at x -380 to -281; the rest
				// start anywhere from -280 to 449. Integer Random.Range excludes its upper bound.
				if(i < 5)
				{
					posX = Random.Range(-380, -280);
				}
				else
				{
					posX = Random.Range(-280, 450);
				}
				
				posY = (int)preSetPositionY[i%5];
				// Adding i to the lane y gives each zombie a distinct z within its lane. If lane 2
				// holds -110, then i = 7 gives z = -103.
				posZ = (int)preSetPositionY[i%5]+i;
			}
			
			CreateZombie(zombieType, new Vector3(posX, posY, posZ));
		}
		
		// Starts where the inside loop stopped, so each pool entry below stageZombieCount is used
		// exactly once.
		for(int i=insideSpawnCount; i<G.stageGameData.stageZombieCount; i++)
		{
			zombieType = (int)randomZombiePool[i];
			
			if(zombieType == BOSS_ZOMBIE)
			{
				posX = 60;
				posY = -250;
				posZ = -250;
			}
			else
			{
				posX = Random.Range(650, 800);
				posY = (int)preSetPositionY[i%5];
				posZ = (int)preSetPositionY[i%5] + i;
			}
			
			CreateZombie(zombieType, new Vector3(posX, posY, posZ));
		}
	}
	
	/// <summary>
	/// Type ids outside 0 to 8 fall back to the normal prefab, but ZombieAction.type still receives
	/// the raw id. The prefab must carry both a ZombieAction and a PlayMakerFSM component.
	/// </summary>
	void CreateZombie(int zombieType, Vector3 position)
	{
		GameObject zombiePrefab = null;
		
		if(zombieType == NORMAL_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("normalZombie").Value;
		else if(zombieType == HELMET_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("helmetZombie").Value;
		else if(zombieType == BUTCHER_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("butcherZombie").Value;
		else if(zombieType == DOG_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("dogZombie").Value;
		else if(zombieType == SWAZ_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("swazZombie").Value;
		else if(zombieType == SHEPHERD_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("shepherdZombie").Value;
		else if(zombieType == BOSS_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("bossZombie").Value;
		else if(zombieType == FOO_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("fooZombie").Value;
		else if(zombieType == BAR_ZOMBIE)
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("barZombie").Value;
		else
			zombiePrefab = zombieSpawnerFSM.FsmVariables.GetFsmGameObject("normalZombie").Value;
		
		GameObject zombie = (GameObject)Instantiate(zombiePrefab, position, Quaternion.identity);
		
		ZombieAction zombieAction = zombie.GetComponent<ZombieAction>();
		zombieAction.type = zombieType;
		
		PlayMakerFSM zombieFSM = zombie.GetComponent<PlayMakerFSM>();
		
		// The target keeps the spawn y and z, so the zombie walks straight along its lane. Bosses
		// aim at x -500 and other walkers at -450.
		if(zombieType == BOSS_ZOMBIE)
		{
			zombieFSM.FsmVariables.GetFsmVector3("targetPosition").Value = new Vector3(-500, position.y, position.z);
		}
		else if(zombieType != DOG_ZOMBIE && zombieType != SHEPHERD_ZOMBIE)
		{
			zombieFSM.FsmVariables.GetFsmVector3("targetPosition").Value = new Vector3(-450, position.y, position.z);
		}
	}
	
	/// <summary>
	/// Shuffles the list in place (Fisher–Yates) and returns the same list. At step i the swap
	/// index is ra.Next(Count - i) + i, which lies in [i, Count - 1]. With 5 items and i = 3,
	/// Next(2) yields 0 or 1, so the index is 3 or 4. Empty and one-item lists come back unchanged.
	/// </summary>
	ArrayList RandomSort(ArrayList arrList)
    {
        System.Random ra = new System.Random();
        for (int i = 0; i < arrList.Count; i++)
        {
            object tmp = arrList[i]; //i번째 배열의 값을 담아둠.
            int ranNum = ra.Next(arrList.Count - i) + i; 
            arrList[i] = arrList[ranNum];//i번째 배열의 랜덤으로 뽑힌 배열값을 저장
            arrList[ranNum] = tmp; //담아둔 배열을 뽑힌 배열 값에 저장.
        }
     
        return arrList;
    }
	
	void SetBackground(string backgroundName="0")
	{
		GM.Instance.mainBackgroundLoader.setBackgroundName(backgroundName, true);
	}
	
	void ShootFirearm()
	{
		// Firing stays off until countTime's next pass turns it back on, which caps the rate at
		// perSecondShootNumber shots per second.
		gameManagerFSM.FsmVariables.GetFsmBool("isEnabledFirearm").Value = false;
		
		bool boosterFlag = gameManagerFSM.FsmVariables.GetFsmBool("booster").Value;
		
		// Bullets are counted only while the booster is on. When the count drops below 1, the hero
		// reverts to firearms[0].
		if(boosterFlag)
		{
			G.currentBullet--;
			GM.DebugLog("currentBullet : " + G.currentBullet);
			
			if(G.currentBullet < 1)
			{
				BoosterOff();
			}
		}
		
		// Every shot is counted, booster or not. getAccuracy divides by this total.
		G.stageSaveData.stageStatistics.shootingCount++;
	}
	
	/// <summary>
	/// Pushes a firearm's type, attack and idle clip names, and negated attack power into the FSM,
	/// and switches the hero to the idle clip right away.
	/// </summary>
	void setHeroFirearm(ZombieAlarm.Firearm firearm)
	{
		gameManagerFSM.FsmVariables.GetFsmInt("firearmType").Value = firearm.type;
		gameManagerFSM.FsmVariables.GetFsmString("heroAttack").Value = firearm.attackClipName;
		gameManagerFSM.FsmVariables.GetFsmString("heroIdle").Value = firearm.idleClipName;
		
		if(heroAnimator != null)
			heroAnimator.Play(firearm.idleClipName);
		
		gameManagerFSM.FsmVariables.GetFsmInt("firearmAttackPower").Value = firearm.attackPower * -1;
	}
	
	public void BoosterOn()
	{
		bool boosterFlag = gameManagerFSM.FsmVariables.GetFsmBool("booster").Value;
		
		// Does nothing while the booster is already on, so a second call neither resets the
		// firearm nor refills bullets. Bullets are filled only by Setting and
		// tutorialBoosterSetting.
		if(!boosterFlag)
		{
			gameManagerFSM.FsmVariables.GetFsmBool("booster").Value = true;
			G.currentFirearm = G.booster.firearm;
			
			setHeroFirearm(G.currentFirearm);
		}
	}
	
	/// <summary>
	/// Resets shared GM and static values so the next stage does not inherit them. BoosterOff runs
	/// last, clearing the booster flag and reassigning firearms[0] as the current firearm.
	/// </summary>
	void OnDestroy()
	{
		zombiesAttackPower = 0;
		G.currentBullet = 0;
		G.currentFirearm = null;
		
		BoosterOff();
	}
	
	void BoosterOff()
	{
		gameManagerFSM.FsmVariables.GetFsmBool("booster").Value = false;
		G.currentFirearm = G.gameData.firearms[0];
		
		setHeroFirearm(G.currentFirearm);
	}
	
	public int getZombieKilledPercent()
	{
		int currentKilledCount = gameManagerFSM.FsmVariables.GetFsmInt("currentKilledCount").Value;
		// Uses float division, then truncates. For example, 7 of 20 killed gives 35, and 1 of 3
		// gives 33.
		float percent = (float)currentKilledCount / G.stageGameData.stageZombieCount * 100.0f;
		return (int)percent;	
	}
	
	public float getWallEnergy(int currentWallEnergy, int maximumWallEnergy)
	{
		// Uses float division, so a zero maximum gives infinity or NaN rather than an exception.
		// For example, 75 of 100 gives 0.75.
		return (float)currentWallEnergy / maximumWallEnergy;
	}
	
	private int getPlayScore(int backgroundShooting, int shootingCount, float accuracyCorrectionValue, float wallEnergyRatio, float wallEnergyCorrectionValue)
	{
		// Zero shots returns 0 before getAccuracy can divide by zero.
		if(shootingCount == 0)
			return 0;
		
		// Multiplies 1000 by accuracy and by the wall ratio. For example, accuracy 0.8 and wall
		// ratio 0.75 give 600.
		return (int)(1000 * getAccuracy(backgroundShooting, shootingCount, accuracyCorrectionValue) * wallEnergyRatio);
	}
	
	private float getAccuracy(int backgroundShootingCount, int shootingCount, float accuracyCorrectionValue)
	{
		// Shots minus background hits, divided by all shots, times the correction. For example, 50
		// shots with 10 background hits and correction 1 give 0.8.
		int missedShootingCount = shootingCount - backgroundShootingCount;
		return (float)missedShootingCount / shootingCount * accuracyCorrectionValue;
	}
	
	private int getSurviveDaysBonus(int playScore, int surviveDay, float dayCorrectionValue)
	{
		// For example, a play score of 600, 3 days and correction 0.1 give 180.
		return (int)(playScore * surviveDay * dayCorrectionValue);
	}
	
	private int getSnoozePenalty(int snoozeCount, int snoozePenalty)
	{
		return snoozeCount * snoozePenalty;
	}
	
	/// <summary>
	/// Adds the play score and the survival-days bonus, subtracts the snooze penalty, and floors
	/// the result at 0: 600 + 180 - 2 * 50 = 680. Outside survival mode, G.lastActivatedAlarmInfo
	/// must be set, because its snooze count is read.
	/// </summary>
	public int getScore()
	{
		int currentWallEnergy = gameManagerFSM.FsmVariables.GetFsmInt("wallEnergy").Value;
		
		int playScore = getPlayScore(G.stageSaveData.stageStatistics.backgroundShootingCount, 
			G.stageSaveData.stageStatistics.shootingCount, 
			G.gameData.correctionValue.accuracyCorrectionValue, 
			getWallEnergy(currentWallEnergy, maxWallEnergy), 
			G.gameData.correctionValue.wallEnergyCorrectionValue);
		int surviveDaysBonus = getSurviveDaysBonus(playScore, G.stageSaveData.surviveDays, G.gameData.correctionValue.dayCorrectionValue);
		int snoozePenalty = getSnoozePenalty((GM.db.isSurvival) ? 0 : G.lastActivatedAlarmInfo.setAlarmTime.snoozeCount, G.gameData.correctionValue.snoozePenalty);
		GM.DebugLog("snoozepenalty: " + snoozePenalty);
		int score = playScore + surviveDaysBonus - snoozePenalty;
		
		if(score < 0)
			score = 0;
		
		return score;
	}
	
	public void failureStage()
	{
		// Integer Random.Range(0, 3) stores 0, 1 or 2 under deadIllust.
		PlayerPrefs.SetInt("deadIllust", Random.Range(0, 3));
		
		clearSurvivalFlag();
		resetNoRepeatAlarm();
		
		G.stageSaveData.stageStatistics.grade = "x";
		G.stageSaveData.stageStatistics.score = 0;
		
		// Seconds since the level loaded.
		G.stageSaveData.stageStatistics.clearTime = Time.timeSinceLevelLoad;
		int killedCount = gameManagerFSM.FsmVariables.GetFsmInt("currentKilledCount").Value;
		G.stageSaveData.stageStatistics.killedZombieCount = killedCount;
		G.loadScene("ResultFailure", false, false);
	}
	
	public void clearStage()
	{
		clearSurvivalFlag();
		resetNoRepeatAlarm();
		
		G.stageSaveData.stageStatistics.clearTime = Time.timeSinceLevelLoad;
		// A clear records the whole stage as killed instead of reading the FSM counter.
		G.stageSaveData.stageStatistics.killedZombieCount = G.stageGameData.stageZombieCount;
		
		G.stageSaveData.stageStatistics.score = getScore();
		
		int currentWallEnergy = gameManagerFSM.FsmVariables.GetFsmInt("wallEnergy").Value;
		// Reads the same wallEnergy that getScore used, e.g. 75 of 100 stores 75.
		G.stageSaveData.stageStatistics.wallEnergyPercent = (int)(getWallEnergy(currentWallEnergy, maxWallEnergy) * 100);
		
		// Grades: 800 and above is a, 590 and below is c, and 591 to 799 is b. For example, 680
		// gives b.
		if(G.stageSaveData.stageStatistics.score >= 800)
		{
			G.stageSaveData.stageStatistics.grade = "a";
		}
		else if(G.stageSaveData.stageStatistics.score <= 590)
		{
			G.stageSaveData.stageStatistics.grade = "c";
		}
		else
		{
			G.stageSaveData.stageStatistics.grade = "b";
		}
		
		if(!GM.db.isSurvival)
			G.unlockMovie();
		
		int maxBackgroundCount = 0;
		
		// In survival mode, 49 survived days leads to ResultComplete. Otherwise the limit is
		// int.MaxValue, so ResultSuccess loads unless surviveDays equals that value.
		if(GM.db.isSurvival)
			maxBackgroundCount = 49;
		else
			maxBackgroundCount = int.MaxValue;
		
		if(G.stageSaveData.surviveDays >= maxBackgroundCount)
		{
			G.loadScene("ResultComplete", false, false);
		}
		else
		{
			G.loadScene("ResultSuccess", false, false);
		}
	}
	
	void soundAllStop()
	{
		SoundManager.Stop();
	}
	
	void clearSurvivalFlag()
	{
		// Overwrites the gameDataKey preference with a fixed value. Both clearStage and
		// failureStage call this.
		PlayerPrefs.SetString("gameDataKey", "testzombie");
	}
	
	void resetNoRepeatAlarm()
	{
		// In survival mode, lastActivatedAlarmInfo is not read here; otherwise it must be
		// non-null. An alarm with repeatDayFlag 0 is turned off once the stage ends.
		if(!GM.db.isSurvival && G.lastActivatedAlarmInfo.repeatDayFlag == 0)
		{
			G.lastActivatedAlarmInfo.isAlarmEnabled = false;	
		}
	}
	
	void playFirearmSound()
	{
		// The booster clip plays only while the FSM's booster flag is on, so the sound matches the
		// current firearm.
		bool boosterFlag = gameManagerFSM.FsmVariables.GetFsmBool("booster").Value;
	
		if(boosterFlag)
		{
			SoundManager.PlaySFX(boosterAudioClip);
		}
		else
		{
			SoundManager.PlaySFX(defaultAudioClip);
		}
	}
	
	void tutorialSetting()
	{
		// Fixes the tutorial at 6 zombies and sets normal zombie attack power to 0. The seven
		// dialog lines below need at least seven tutorialDialogs entries.
		gameManagerFSM.FsmVariables.GetFsmInt("stageZombieCount").Value = 6;
		
		gameManagerFSM.FsmVariables.GetFsmInt("normalZombieAttackPower").Value = 0;
		
		gameManagerFSM.FsmVariables.GetFsmString("dialog1").Value = G.gameData.tutorialDialogs[0].dialog;
		gameManagerFSM.FsmVariables.GetFsmString("dialog2").Value = G.gameData.tutorialDialogs[1].dialog;
		gameManagerFSM.FsmVariables.GetFsmString("dialog3").Value = G.gameData.tutorialDialogs[2].dialog;
		gameManagerFSM.FsmVariables.GetFsmString("dialog4").Value = G.gameData.tutorialDialogs[3].dialog;
		gameManagerFSM.FsmVariables.GetFsmString("dialog5").Value = G.gameData.tutorialDialogs[4].dialog;
		gameManagerFSM.FsmVariables.GetFsmString("dialog6").Value = G.gameData.tutorialDialogs[5].dialog;
		gameManagerFSM.FsmVariables.GetFsmString("dialog7").Value = G.gameData.tutorialDialogs[6].dialog;
	}
	
	void tutorialSpawn()
	{
		int posX;
		int posY;
		int posZ;
		
		for(int i=0; i<3; i++)
		{
			// Three normal zombies go into lanes 0 to 2 of the shuffled lane list, at x -280 to
			// 449.
			posX = Random.Range(-280, 450);
			posY = (int)preSetPositionY[i%5];
			posZ = (int)preSetPositionY[i%5]+i;
		
			CreateZombie(NORMAL_ZOMBIE, new Vector3(posX, posY, posZ));
		}
	}
	
	public int getTutorialZombieKilledPercent()
	{
		int currentKilledCount = gameManagerFSM.FsmVariables.GetFsmInt("currentKilledCount").Value;
		// Uses the fixed tutorial total of 6 instead of stage data. For example, 3 killed gives 50
		// and 5 gives 83.
		float percent = currentKilledCount / 6.0f * 100.0f;
		return (int)percent;	
	}
	
	void tutorialBoosterSetting()
	{
		// Must run before tutorialEnd, which restores the booster type from tempFirearmType.
		tempFirearmType = G.booster.firearmType;
		G.booster.firearm = G.gameData.firearms[2];
		// Refills bullets to firearms[2]'s maxBullet, so the booster can fire in the tutorial
		// whatever Setting loaded.
		G.currentBullet = G.booster.firearm.maxBullet;
		G.booster.firearmType = 2;
		boosterAudioClip = Resources.Load("Sounds/Game/Gun/mg_4") as AudioClip;
	}
	
	void tutorialEnd()
	{
		// Drops tutorial shots from the statistics. The booster firearm is then reloaded from the
		// restored type; any type other than 0 to 2 keeps firearms[2].
		G.stageSaveData.stageStatistics.shootingCount = 0;
		G.booster.firearmType = tempFirearmType;
		
		if(G.booster.firearmType == 0)
			G.booster.firearm = G.gameData.firearms[0];
		else if(G.booster.firearmType == 1)
			G.booster.firearm = G.gameData.firearms[1];
		else if(G.booster.firearmType == 2)
			G.booster.firearm = G.gameData.firearms[2];
	}
	
	void snooze()
	{
		// Counts a snooze, which getScore later subtracts as a penalty, reschedules the alarm,
		// saves, and leaves through quitBySnoozing. A one-off alarm (repeatDayFlag 0) is
		// re-enabled with its normal time reset, the reverse of resetNoRepeatAlarm.
		G.backToPreviousClientVolume();
		
		G.lastActivatedAlarmInfo.setAlarmTime.snoozeCount++;		
		G.lastActivatedAlarmInfo.snooze();
		
		G.needToCheckAlarm = true;
		G.mainBackgroundLoader.isInGame(false);
		
		if(G.lastActivatedAlarmInfo.repeatDayFlag == 0)
		{
			G.lastActivatedAlarmInfo.isAlarmEnabled = true;
			G.lastActivatedAlarmInfo.resetNormalAlarmTime();
		}
		
		G.save();
		StartCoroutine("quitBySnoozing");
	}
	
	IEnumerator quitBySnoozing()
	{
		// Polls every 0.1 s and calls G.quitOrMain only once G.needToCheckAlarm is false again.
		// This class only ever sets that flag to true.
		while(G.needToCheckAlarm)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		G.quitOrMain();
	}
}

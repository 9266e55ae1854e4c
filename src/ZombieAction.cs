using UnityEngine;

/// <summary>
/// 좀비 스크립트. 살아 있는 동안 걷는 소리 목록에 있고, 벽에 닿으면(reachWall, FSM 이 보냄)
/// 종류별 공격력을 SetStage.zombiesAttackPower 에 더하고 긁는 소리 목록에 들어간다.
/// 없어질 때 두 목록에서 빠지고 공격력을 돌려놓는다.
/// </summary>
public class ZombieAction : MonoBehaviour {
	private static readonly string[] typeNames = { "normal", "helmet", "butcher", "dog", "swaz", "shepherd", "boss", "foo", "bar" };

	public int type;

	private int attackPower;
	private bool atWall;

	void Start () {
		CappedSoundManager.addList(this, false);
	}

	void reachWall () {
		if (atWall)
			return;

		atWall = true;
		PlayMakerFSM gameManagerFSM = GameObject.Find("GameManager").GetComponent<PlayMakerFSM>();
		attackPower = gameManagerFSM.FsmVariables.GetFsmInt(typeNames[type] + "ZombieAttackPower").Value;
		SetStage.zombiesAttackPower += attackPower;
		CappedSoundManager.addList(this, true);
	}

	void OnDestroy () {
		CappedSoundManager.removeList(this, false);
		CappedSoundManager.removeList(this, true);
		SetStage.zombiesAttackPower -= attackPower;
	}

	public void walkSound () {
		SoundManager.PlaySFX(Resources.Load("Sounds/Game/Zombie/walk") as AudioClip);
	}

	public void scrapedSound () {
		SoundManager.PlaySFX(Resources.Load("Sounds/Game/Zombie/scraped") as AudioClip);
	}
}

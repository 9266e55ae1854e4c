/*
 * Drives the in-game HUD: clock with AM/PM, survive-day number, zombie kill percentage, wall
 * energy slider, and the firearm icon with its bullet label. Start caches the game manager's
 * SetStage and PlayMakerFSM and the GM singleton, and Update refreshes every field each frame from
 * GM state and the FSM variables "wallEnergy" and "booster". When a booster firearm is set
 * (firearmType not 0), the booster flag and GM.currentBullet choose between the active booster
 * weapon, the offered booster weapon and the pistol. boosterOn acts only while boosterAvailable,
 * which only Update sets.
 */
using UnityEngine;
using System.Collections;

public class GameUiSetting : MonoBehaviour {

	public UILabel amPmLabel;
	public UILabel currentTime;
	public UILabel surviveDays;
	public UILabel zombieKillCountPercent;
	public UISlider wallEnergy;

	public UISprite firearmIcon;
	public UILabel currentBullet;

	public GameObject gameManager;
	public UISprite alphaIcon;
	public GameObject boosterDialog;

	public UILabel dialog;
	public UISprite dialogFaceIcon;

	public UISprite markIcon;

	private PlayMakerFSM fsm;
	private SetStage setStage;
	private GM G;

	/// <summary>
	/// True only while a booster weapon is offered but not active and bullets remain, so boosterOn
	/// does nothing in any other state.
	/// </summary>
	bool boosterAvailable = false;


	void Start () {
		setStage = gameManager.GetComponent<SetStage>();
		fsm = gameManager.GetComponent<PlayMakerFSM>();
		G = GM.Instance;

		setPistol();
		updateCurrentTime();

		if(G.booster.firearmType == 0){
			alphaIcon.gameObject.SetActive(false);
			markIcon.gameObject.SetActive(false);
		}else{
			dialog.text = G.booster.dialog.dialog;
		}

	}

	/// <summary>
	/// Refreshes the clock once the given number of seconds has passed.
	/// </summary>
	IEnumerator waitAndCall(float time){
		yield return new WaitForSeconds(time);
		updateCurrentTime();
	}

	void updateCurrentTime(){
		System.DateTime dateTime = System.DateTime.Now;
		int hour = dateTime.Hour;
		
		// Converts to 12-hour form: 0 becomes 12 AM, 12 stays 12 PM, and 15 becomes 3 PM.
		if (hour < 12) {
			amPmLabel.text = "AM";
			if (hour == 0) {
				hour = 12;
			}
		}
		else if (hour >= 12) {
			amPmLabel.text = "PM";
			if (hour > 12) {
				hour -= 12;
			}
		}
		
		currentTime.text = string.Format("{0:D2}:{1:D2}", hour, dateTime.Minute);
		// The pending name-started coroutine is stopped first, so at most one delayed refresh
		// waits at a time.
		StopCoroutine("waitAndCall");
		StartCoroutine("waitAndCall", 5000);
	}
	void setPistol(){
		firearmIcon.spriteName = G.currentFirearm.beforeImageName;
		// The pistol has no ammo count, so the label shows infinity instead of a number.
		currentBullet.text = "∞";
	}
	void boosterOn(){
		if(boosterAvailable){
			setStage.BoosterOn();
			boosterDialog.GetComponent<PlayMakerFSM>().SendEvent("다이얼로그 숨김");
		}
	}

	void Update () {
		updateCurrentTime();

		// surviveDays is stored from zero, so stored 0 shows as day 1.
		surviveDays.text = (G.stageSaveData.surviveDays + 1).ToString();
		zombieKillCountPercent.text = setStage.getZombieKilledPercent().ToString();
		wallEnergy.value = setStage.getWallEnergy(fsm.FsmVariables.GetFsmInt("wallEnergy").Value, G.gameData.correctionValue.maxWallEnergy);

		if(G.booster.firearmType != 0){
			boosterDialog.SetActive(true);
			bool boosterValue = fsm.FsmVariables.GetFsmBool("booster").Value;
			// The booster is active, so its offer icons are hidden and the booster's after image
			// shows with the live bullet count.
			if(boosterValue){
				alphaIcon.gameObject.SetActive(false);
				markIcon.gameObject.SetActive(false);
				boosterAvailable = false;
				firearmIcon.spriteName = G.booster.firearm.afterImageName;
				if(G.currentBullet > 0){
					currentBullet.text = G.currentBullet.ToString();
					
				}else{
					// Once the booster's bullets run out, the HUD falls back to the pistol.
					setPistol();
				}
			}else{
				// Not yet active: the booster is offered with its before image and its full
				// magazine size while bullets remain.
				if(G.currentBullet > 0){
					boosterAvailable = true;
					firearmIcon.spriteName = G.booster.firearm.beforeImageName;
					currentBullet.text = G.booster.firearm.maxBullet.ToString();
				}else{
					boosterAvailable = false;
					setPistol();
				}
			}
		}

	}
}

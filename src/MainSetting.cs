/*
 * Main menu screen: Start shows the session's survive days and score, shows a new icon when a
 * movie was newly unlocked, offsets the prefixes and turns the survival BGM off. The goTo methods
 * load the listed scenes.
 */
using UnityEngine;

public class MainSetting : MonoBehaviour {

	public UILabel wave;
	public UILabel wavePrefix;
	public UILabel totalScore;
	public UILabel totalScorePrefix;
	
	private GM G;
	private bool showQuitDialog = false;
	public UISprite movieNewIcon;
	
	
	void Start(){
		G = GM.Instance;
		wave.text = G.session.statistics.surviveDays.ToString();
		totalScore.text = G.session.statistics.score.ToString();
		if(G.hasAnyNewUnlockedMovie()){
			movieNewIcon.gameObject.SetActive(true);
		}

		setPrefixOffset();
		G.survivalMainBGMOff();
	}
	
	
	void setPrefixOffset(){
		Vector3 waveP = wavePrefix.transform.localPosition;
		Vector3 totalSP= totalScorePrefix.transform.localPosition;

		// Each digit past the first moves the prefix 30 units left, so a score of 1234 shifts it
		// 90 units.
		int waveD = (wave.text.Length-1) * 30;
		int totalD = (totalScore.text.Length-1) * 30;
		
		wavePrefix.transform.localPosition = new Vector3(waveP.x - waveD, waveP.y, waveP.z);
		totalScorePrefix.transform.localPosition = new Vector3(totalSP.x - totalD, totalSP.y, totalSP.z);
	}
	
	
	void goToSurvivalMain(){
		G.loadScene("SurvivalMain");
	}
	
	void goToHistoryList(){
		G.loadScene("HistoryList", false, true);
	}

	void goToVhsList(){
		G.loadScene("VhsList", false, true);
	}

	void goToAlarmSetting(){
		G.loadScene("AlarmSetting", false, true);
	}
	
}

/*
 * Handles the leaderboard name entry screen. Start fills the name label with the last entered
 * name. OnClick sends the current session's score and survive days with the chosen country code,
 * falling back to "US", and shows a loading indicator until uploadCompleted runs. uploadCompleted
 * moves to the SurvivalScore scene only when the server reports "success".
 */
using UnityEngine;

public class LeaderboardInputOkButton : MonoBehaviour {

	private UILabel nameLabel;

	void Start () {
		nameLabel = GameObject.Find("NameInputLabel").GetComponent<UILabel>();

		//input player name
		if(GM.db.normalSaveData.leaderboard.lastInputName != null){
			nameLabel.text = GM.db.normalSaveData.leaderboard.lastInputName;
		}
	}
	
	void Update () {
	
	}

	//ok button - upload score and load leaderboard scene
	void OnClick()
	{
		GM.DebugLog("leaderboard input done button clicked");
		
		CountryFlagLoader flagLoader = GameObject.Find("FlagLoader").GetComponent<CountryFlagLoader>();
		// Returns without uploading when the FlagLoader object carries no CountryFlagLoader.
		if(flagLoader == null)
		{
			return;
		}


		string playerName = nameLabel.text;
		string countryCode = "US";
		if(flagLoader.selectedCountryFlag != null)
		{
			countryCode = flagLoader.selectedCountryFlag.countryCode;
		}

		int score = GM.Instance.session.statistics.score;
		int day = GM.Instance.session.statistics.surviveDays;
		GM.Instance.showLoading(true);
		GM.Instance.uploadScore(countryCode, playerName, score, day, 0, uploadCompleted);

		// The name and country are saved right away, before the upload answers, so they are kept
		// even when the upload fails.
		GM.db.normalSaveData.leaderboard.lastInputName = playerName;
		GM.db.normalSaveData.leaderboard.lastInputCountryCode = countryCode;
		GM.Instance.save();
	}

	void uploadCompleted(WWW response)
	{
		GM.Instance.showLoading(false);
		
		// On a network or parse failure the error is logged and the screen stays open with loading
		// hidden.
		if (response.error != null) {
			GM.DebugLogError("failed to uploadscore www.error = " + response.error);
			return;
		}
		ZombieAlarm.ScoreResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<ZombieAlarm.ScoreResult>(response.text);
		if(result == null || result.result != "success")
		{
			GM.DebugLogError("failed to load leaderboardData error");
			return;
		}
		
		// The received result is kept on GM for the SurvivalScore scene to read.
		GM.Instance.session.scoreUploaded = true;
		GM.Instance.lastReceivedScoreResult = result;
		GM.Instance.loadScene ("SurvivalScore");
	}
	
}

/*
 * On click, loads the scene whose name is stored under the PlayerPrefs key "prevSceneName".
 */
using UnityEngine;

public class LeaderboardInputCancelButton : MonoBehaviour {

	private UILabel nameLabel; //not used

	void Start () {
	}
	
	void Update () {
	
	}

	void OnClick()
	{
		GM.DebugLog("leaderboard input cancel button clicked");
		string loadSceneName = PlayerPrefs.GetString("prevSceneName");
		GM.Instance.loadScene(loadSceneName);
	}
	
}

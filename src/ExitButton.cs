/*
 * On click, loads the scene named by the prevSceneName PlayerPref.
 */
using UnityEngine;

public class ExitButton : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {

	}
	
	void OnClick()
	{
		GM.DebugLog ("exit button clicked");
		
		string prevScene = PlayerPrefs.GetString ("prevSceneName");
		GM.Instance.loadScene(prevScene, false, false);
	}
}

using UnityEngine;

public class SnoozeButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Asks for an alarm check and goes back to the Main scene.
	/// </summary>
	void OnClick()
	{
		GM.Instance.needToCheckAlarm = true;
		GM.Instance.loadScene("Main", false, false);
	}
}

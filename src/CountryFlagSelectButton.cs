using UnityEngine;

public class CountryFlagSelectButton : MonoBehaviour {

	private void Start () {
	}

	private void Update () {
	}
	
	//버튼을 누르면 이벤트 처리
	//각 자바스크립트마다 onClick이 중복된 형태로 있으면 중복호출됨
	public void OnClick() {
		// Looks up the loader by object name on every click, so an object named "FlagLoader" with
		// a CountryFlagLoader must exist.
		CountryFlagLoader flagLoader = GameObject.Find ("FlagLoader").GetComponent< CountryFlagLoader >();
		flagLoader.flagSelectionButtonClicked ();
	}
}

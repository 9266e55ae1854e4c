/*
 * Drives a country picker made of an input dialog, which shows the chosen flag and name, and a
 * flag list dialog. Start preselects the last saved country code, falling back to GM's own code,
 * and then shows the input dialog. The first request to open the list starts a coroutine. It
 * builds one item per entry of GM.Instance.countryFlags under the grid and opens the dialog when
 * done. The flagLoaded and flagLoading flags keep that build to a single run. flagSelected stores
 * the matching flag, updates the input dialog and switches back to it.
 */
using UnityEngine;
using System.Collections;
using ZombieAlarm;

public class CountryFlagLoader : MonoBehaviour
{
	/// <summary>
	/// Each row takes cellHeight plus cellInterval, a 110-unit stride down the grid.
	/// </summary>
	public const float cellHeight = 104.0f;
	public const float cellInterval = 6.0f;

	UIGrid grid;
	UIPanel panel;
	UIDraggablePanel draggablePanel;

	public GameObject itemPrefab;

	bool flagLoaded = false;
	bool flagLoading = false;

	GameObject countryFlagDialog;
	GameObject inputDialog;

	public CountryFlag selectedCountryFlag;

	void Awake()
	{
		grid = GameObject.Find("CountryFlagGrid").GetComponent<UIGrid>();
		panel = GameObject.Find("CountryFlagScrollView").GetComponent<UIPanel>();
		draggablePanel = GameObject.Find("CountryFlagScrollView").GetComponent<UIDraggablePanel>();
	}

	void Start ()
	{
		countryFlagDialog = GameObject.Find("CountryFlagDialog");
		inputDialog = GameObject.Find("InputDialog");

		string defaultCountryCode = GM.Instance.countryCode;

		// A saved last-entered code, when present, overrides GM's own country code.
		if ( GM.db.normalSaveData.leaderboard.lastInputCountryCode != null) {
			defaultCountryCode = GM.db.normalSaveData.leaderboard.lastInputCountryCode;
		}

		flagSelected( defaultCountryCode );

		// This runs even when flagSelected returned early on an unknown code, so the input dialog
		// is shown in every case.
		showFlagDialog (false);
	}

	IEnumerator loadFlagData()
	{
		var flags = GM.Instance.countryFlags;

		for( int index = 0; index < flags.Count; index++ ) {
			var countryFlag = flags[index];

			//생성
			GameObject item = Instantiate(itemPrefab, new Vector3(0.0f, 0.0f, 0.0f ), Quaternion.identity) as GameObject;
			CountryFlagItem citem = item.GetComponent<CountryFlagItem>();
			citem.setData(index, countryFlag.countryName, countryFlag.countryCode, countryFlag.spriteName );
			item.transform.parent = grid.gameObject.transform;
			item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// Rows are centred in their cells going downward: index 2 gives -(2 * 110 + 52) =
			// -272.
			item.transform.localPosition = new Vector3(0.0f, -(index * (cellHeight + cellInterval ) + (cellHeight / 2.0f)), 0);

			//프레임 드랍시 주석처리하면 됨
			if( (index % 10) == 0 )
				yield return null;
		}

		//end of loadFlagData
		flagLoaded = true;
		// flagLoaded is now true, so this call takes the branch that opens the list and hides the
		// loading indicator.
		showFlagDialog (true);
	}

	public void showFlagDialog( bool show ) {
		if( show ) {
			if( !flagLoaded ) {
				GM.Instance.showLoading (true);
				// A press while the list is still loading starts no second load.
				if( !flagLoading ) {
					flagLoading = true;
					StartCoroutine("loadFlagData");
				}
			} else {
				countryFlagDialog.SetActive (true);
				inputDialog.SetActive (false);
				GM.Instance.showLoading (false);
			}
		} else {
			countryFlagDialog.SetActive (false);
			inputDialog.SetActive (true);
		}
	}

	public void OnClick() {

	}

	public void flagSelectionButtonClicked() {
		GM.DebugLog ("flagSelectionButtonClicked");
		showFlagDialog (true);
	}

	public void flagSelected( string countryCode ) {
		GM.DebugLog (string.Format ("flagSelected countryCode = {0}", countryCode ));

		var countryFlag = GM.Instance.getCountryFlag (countryCode);
		if (countryFlag == null)
			return;

		selectedCountryFlag = countryFlag;
		updateSelectedCountryFlag ();
		showFlagDialog (false);
	}

	void updateSelectedCountryFlag() {
		UISprite sprite = TransformEx.Search (inputDialog.transform, "CountryFlagSprite").GetComponent<UISprite>();
		UILabel label = TransformEx.Search (inputDialog.transform, "CountryNameLabel").GetComponent<UILabel>();

		if (selectedCountryFlag == null) {
			sprite.spriteName = "clearpixel";
			label.text = string.Empty;
		} else {
			sprite.spriteName = selectedCountryFlag.spriteName;
			label.text = selectedCountryFlag.countryName;
		}
	}
}

/*
 * Loads and shows the top 100 leaderboard. Start marks the player's own row as highlighted and
 * empty, then loadData requests scores through GM with the loading indicator on. loadDataCallback
 * builds one LeaderboardItem per score under the grid, fills the player's row from bestscore, and
 * lays out the grid and panel. Every exit path of the callback turns the loading indicator off.
 */
using UnityEngine;
using Newtonsoft.Json;

public class LeaderboardLoader : MonoBehaviour {
	//cell height + interval
	public const float cellHeight = 52 * 2;
	/// <summary>
	/// Rows are 104 + 6 = 110 units apart, so row n sits at y = -110 * n.
	/// </summary>
	public const float cellInterval = 3 * 2;
	
	private UIGrid grid;
	private UIPanel panel;
	private UIDraggablePanel draggablePanel;
	private LeaderboardItem myLeaderboardItem;
	
	public GameObject itemPrefab;
	
	
	void Awake()
	{
		// These objects are found by name and must exist in the scene before Start uses them.
		myLeaderboardItem = GameObject.Find("MyLeaderboardItem").GetComponent<LeaderboardItem>();
		grid = GameObject.Find("LeaderboardGrid").GetComponent<UIGrid>();
		panel = GameObject.Find("LeaderboardScrollView").GetComponent<UIPanel>();
		draggablePanel = GameObject.Find("LeaderboardScrollView").GetComponent<UIDraggablePanel>();
	}
	
	// Use this for initialization
	void Start () 
	{
		myLeaderboardItem.setIsMyRecord(true);
		myLeaderboardItem.setIsMyEmptyRecord(true);
		loadData();
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	//load data callback
	void loadDataCallback(WWW www)
	{
		// On a request error no rows are built and loading is hidden.
		if (www.error != null) {
			GM.DebugLogError("failed to load leaderboardData www.error = " + www.error);
			GM.Instance.showLoading(false);
			return;
		}
		ZombieAlarm.ScoreResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<ZombieAlarm.ScoreResult>(www.text);
		// The server reply must parse and carry result "success".
		if(result == null || result.result != "success")
		{
			GM.DebugLogError("failed to load leaderboardData error");
			GM.Instance.showLoading(false);
			return;
		}


		if(result.scores != null && result.scores.Count > 0)
		{
			GM.DebugLog(string.Format("{0} scores received", result.scores.Count));
			GameObject boxBackground = GameObject.Find("BoxBackground");
			
			int index = 0;
			foreach (ZombieAlarm.Score score in result.scores) 
			{
				// Each card starts at the origin, then is reparented and placed by its list index.
				GameObject card = Instantiate(itemPrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
				LeaderboardItem item = card.GetComponent<LeaderboardItem>();

				GM.DebugLog(string.Format ("score = {0}, {1}, {2}", score.ranking, score.countryCode, score.displayName));
				item.setData(score.ranking, score.countryCode, score.displayName, score.survivalDay, score.survivalSecond, score.score);

				card.transform.parent = grid.gameObject.transform;
				card.transform.localScale = new Vector3(1f, 1f, 1f);
				card.transform.localPosition = new Vector3(0f,-index*(cellHeight + cellInterval), 0f);
				index++;
			}

			// The player's best score is only applied when the score list is non-empty; otherwise
			// the own row stays empty.
			if(result.bestscore != null)
			{
				ZombieAlarm.Score bestscore = result.bestscore;
				myLeaderboardItem.setIsMyEmptyRecord(false);
				myLeaderboardItem.setData(bestscore.ranking, bestscore.countryCode, bestscore.displayName, bestscore.survivalDay, bestscore.survivalSecond, bestscore.score);
			}

			// Layout is refreshed once, after all rows are parented.
			grid.Reposition();
			panel.Refresh();
		}
		else
		{
			GM.DebugLog("no leaderboardData");
			GM.Instance.showLoading(false);
			return;
		}
		
		GM.Instance.showLoading(false);
	}
	
	//load leaderboard data
	void loadData()
	{
		GM.Instance.showLoading(true);
		WWWRequestCallback callback = new WWWRequestCallback(loadDataCallback);
		GM.Instance.getTopRankScores(callback, 100);
	}
}

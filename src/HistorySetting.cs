/*
 * Builds the survival history scroll list. Start writes the overall statistics into whichever
 * total labels are assigned, then calls addHistories. addHistories walks sessions newest first
 * and, inside each session, stage records from last to first. It places a card for each graded
 * record at a hand-computed offset and puts a 20-unit separator before each later session whose
 * first record is graded.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class HistorySetting : MonoBehaviour {

	/// <summary>
	/// Each card takes 64 + 4 = 68 units of vertical space.
	/// </summary>
	private const float cellHeight = 64;
	private const float cellInterval = 4;
	
	private UIGrid grid;
	private UIPanel panel;

	public GameObject historyItemPrefab;
	public GameObject deadLineItemPrefab;

	public UILabel longestSurvivalCount;
	public UILabel totalSurvivedDaysCount;
	public UILabel bulletUsedCount;
	public UILabel highScoreCount;
	public UILabel historyNothing;


	private GM G;

	void Start () {
		G = GM.Instance;
		grid = GetComponent<UIGrid>();
		panel = GameObject.Find("ScrollView").GetComponent<UIPanel>();

		if(longestSurvivalCount!= null){
			longestSurvivalCount.text = G.saveData.statistics.longestSurviveDay.ToString();
		}
		if(totalSurvivedDaysCount != null){
			totalSurvivedDaysCount.text = G.saveData.statistics.totalSurviveDay.ToString();
		}
		if(bulletUsedCount != null){
			bulletUsedCount.text = G.saveData.statistics.shootingCount.ToString();
		}
		if(highScoreCount != null){
			highScoreCount.text = G.saveData.statistics.highScore.ToString();
		}


		addHistories();
	}

	private void addHistories()
	{
		if(grid)
		{
			// The sessions are copied into a new list before reversing, so the saved order stays
			// unchanged.
			List<ZombieAlarm.Session> list = new List<ZombieAlarm.Session>(G.saveData.sessions);
			list.Reverse();

			int index = 0;
			float totalInterval = 0;

			foreach (ZombieAlarm.Session session in list) 
			{
				GM.DebugLog("stageSaveData count : " + session.stageSaveDatas.Count);
				// A separator goes only between sessions, never above the first card (index > 0).
				// It sits 2 units above the next card, e.g. index 3 with no earlier gap gives y =
				// -3*68 + 2 = -202, and every later card moves down 20 more.
				if(session.stageSaveDatas.Count > 0 && session.stageSaveDatas[0].stageStatistics.grade != null && index > 0)
				{
					GameObject deadline = Instantiate(deadLineItemPrefab) as GameObject;
					deadline.transform.parent = grid.gameObject.transform;
					deadline.transform.localScale = new Vector3(1f, 1f, 1f);
					deadline.transform.localPosition = new Vector3(0f,-index*(cellHeight + cellInterval)-totalInterval+2f,0f);

					totalInterval += 20;
				}

				for (int i = session.stageSaveDatas.Count-1 ; i > -1 ; i--) 
				{
					// At most 100 cards are built; the return ends the whole method, not only this
					// session.
					if(index >= 100) return;

					// Records without a grade are skipped; the first graded one hides the "nothing
					// here" label.
					if(session.stageSaveDatas[i].stageStatistics.grade != null){
						if(historyNothing != null){
							historyNothing.gameObject.SetActive(false);
						}

						GameObject card = Instantiate(historyItemPrefab) as GameObject;
						HistoryItem item = card.GetComponent<HistoryItem>();
						item.setData(session.stageSaveDatas[i]);

						card.transform.parent = grid.gameObject.transform;
						card.transform.localScale = new Vector3(1f, 1f, 1f);
						card.transform.localPosition = new Vector3(0f,-index*(cellHeight + cellInterval)-totalInterval,0f);

						index++;
					}
				}
			}
		}
	}

}

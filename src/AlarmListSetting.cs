/*
 * Builds the alarm list in Start. It makes one AlarmItem per saved alarm, names it with its list
 * index so goSetting can find the alarm again, parents it to the grid and fills it with setData.
 * grid.Reposition then lays out all rows.
 */
using UnityEngine;

public class AlarmListSetting : MonoBehaviour {

	public GameObject itemPrefab;
	public UIGrid grid;
	public UIPanel panel;

	private GM G;

	// Use this for initialization
	void Start () {
		G = GM.Instance;
		addAlarms();
	}
	
	private void addAlarms() {
		#region Demo code
		for (int i=0; i < G.saveData.alarmInfos.Count; i++)
		{
			GameObject alarm = Instantiate(itemPrefab) as GameObject;

            alarm.name = i + "_" + alarm.name;

			alarm.transform.parent = grid.gameObject.transform;
			alarm.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            alarm.transform.localPosition = new Vector3(0, 0, 0);

            var alarmInfo = G.saveData.alarmInfos[i];
            var alarmItem = alarm.GetComponent<AlarmItem>();
            alarmItem.setData(alarmInfo);
		}
		#endregion
		
		grid.Reposition();
	}
}

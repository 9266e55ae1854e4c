using System;
using System.Linq;
using UnityEngine;
using ZombieAlarm;

	/// <summary>
	/// Finds its labels by tag and by name fragment. A label that is not found stays null.
	/// </summary>
	public class SetRemainTime : MonoBehaviour {
		
		private UILabel hourLabel;
		private UILabel minuteLabel;
		private UILabel secondLabel;
		
		private GM G;
		
		private float passedSecFromLastCheck;
		
		void Start ()
		{
			G = GM.Instance;
			passedSecFromLastCheck = 0;

			GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("remainTimeLabel");
			foreach (GameObject go in gameObjects)
			{
				if (go.name.Contains("Hour"))
				{
					hourLabel = go.GetComponent<UILabel>();
				}
				else if (go.name.Contains("Minute"))
				{
					minuteLabel = go.GetComponent<UILabel>();
				}
				else if (go.name.Contains("Second"))
				{
					secondLabel = go.GetComponent<UILabel>();
				}
			}
			updateLabels();
		}

		private void updateLabels()
		{
		}

		private void Update()
		{
			passedSecFromLastCheck += Time.deltaTime;
			// Refreshes about every 0.1 s instead of every frame. Resetting to 0 drops the
			// leftover time.
			if (passedSecFromLastCheck > .1f)
			{
				updateLabels();
				passedSecFromLastCheck = 0;
			}
		}
	}

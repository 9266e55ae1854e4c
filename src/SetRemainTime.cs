/*
 * Shows a live countdown to the nearest future alarm across all saved alarm infos. Start finds the
 * hour, minute and second labels among objects tagged "remainTimeLabel" by name substring. Update
 * then refreshes them about every 0.1 s.
 */
using System;
using System.Linq;
using UnityEngine;
using ZombieAlarm;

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
				// Checks run in order, so a name containing both "Hour" and "Minute" is used as
				// the hour label.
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

		/// <summary>
		/// Shows the time left until the nearest booked alarm (normal or snooze), 00 when none.
		/// </summary>
		private void updateLabels()
		{
			// Compares with UtcNow, so the stored alarm times are treated as UTC. Times already
			// past are skipped, and TimeSpan.Zero means none found yet.
			DateTime now = DateTime.UtcNow;
			TimeSpan left = TimeSpan.Zero;
			foreach (AlarmInfo info in G.saveData.alarmInfos)
			{
				foreach (DateTime time in new DateTime[] { info.normalAlarmTime, info.snoozeAlarmTime })
				{
					if (time > now && (left == TimeSpan.Zero || time - now < left))
						left = time - now;
				}
			}

			if (hourLabel != null)
				hourLabel.text = ((int)left.TotalHours).ToString("D2");
			if (minuteLabel != null)
				minuteLabel.text = left.Minutes.ToString("D2");
			if (secondLabel != null)
				secondLabel.text = left.Seconds.ToString("D2");
		}

		private void Update()
		{
			passedSecFromLastCheck += Time.deltaTime;
			// Adds up frame time so the labels change about ten times a second instead of every
			// frame; the counter resets to 0 after each refresh.
			if (passedSecFromLastCheck > .1f)
			{
				updateLabels();
				passedSecFromLastCheck = 0;
			}
		}
	}

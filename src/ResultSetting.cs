/*
 * Drives the result scenes. Start fills every assigned label from the current stage statistics
 * (G.stageSaveData) and session totals (G.session), may record a new best score, and switches
 * buttons and panels between survival and normal mode according to GM.db.isSurvival. Most other
 * methods are small steps with no callers in this code, such as saving, starting a stage or
 * session, playing sounds and changing scene. The "proper" variants pick the survival or normal
 * save and scene path. Any unassigned UI field is skipped, so one component serves several result
 * scene layouts.
 */
using System;
using System.Linq;
using UnityEngine;
using ZombieAlarm;


	public class ResultSetting : MonoBehaviour {
		
		public UILabel killedZombieCount;
		public UILabel shootingCount;
		public UILabel snoozeCount;
		public UILabel surviveDays;
		public UILabel clearTime;
		public UILabel score;
		public UILabel sessionScore;
		public UISprite grade;

		public UILabel killedZombieTotalCount;
		public UILabel shootingTotalCount;
		public UILabel totalSurviveDays;
		public UILabel failureDescription;
		public UILabel totalClearTime;
		public UILabel averageGrade;

		public UILabel wallEnergyPercent;

		public UIImageButton facebook;
		public UISprite survivalLogo;
		public UIImageButton okButton;
		public UIImageButton nextButton;
		public UIImageButton leaderboardButton;
		public GameObject snoozewrapper;
		public UIImageButton survivalOkButton;
		public UISprite bestIcon;
		public UISprite deadIllust;
		public GameObject resultWrapper;
		public GameObject vhsWrapper;
		public UISprite normalLogo;
		public UIImageButton exitButton;
		
		private GM G;
		private PlayMakerFSM fsm;
		
		void Start ()
		{
			G = GM.Instance;
			fsm = GetComponent<PlayMakerFSM>();

			G.mainBackgroundLoader.isInGame(false);
			
			
			if (deadIllust != null)
			{
                // Builds a sprite name such as "illust_dead03" from the stored int; values of 10
                // or more give three digits after "illust_dead".
                deadIllust.spriteName = string.Format("illust_dead0{0}", PlayerPrefs.GetInt("deadIllust"));
			}

			if (killedZombieCount != null)
			{
				killedZombieCount.text = G.stageSaveData.stageStatistics.killedZombieCount.ToString();
			}
			if (shootingCount != null) 
			{
				shootingCount.text = G.stageSaveData.stageStatistics.shootingCount.ToString();
			}
			// The snooze count is shown only in normal mode, since it comes from the last
			// activated alarm.
			if (snoozeCount != null && !GM.db.isSurvival) 
			{
				snoozeCount.text = G.lastActivatedAlarmInfo.setAlarmTime.snoozeCount.ToString();
			}
			
			if (score != null)
			{
				score.text = G.stageSaveData.stageStatistics.score.ToString();
			}
			if (grade != null)
			{
				grade.spriteName = string.Format("grade_{0}", G.stageSaveData.stageStatistics.grade);
			}

			if (surviveDays != null)
			{
				// On the success and complete scenes the day just survived is counted, so a stored
				// 4 shows as 5; other scenes show the stored value.
				if (Application.loadedLevelName.Equals("ResultSuccess") || Application.loadedLevelName.Equals("ResultComplete"))
				{
					surviveDays.text = (G.stageSaveData.surviveDays + 1).ToString();
				}
				else
				{
					surviveDays.text = G.stageSaveData.surviveDays.ToString();
				}
			}

			if (clearTime != null)
			{
				TimeSpan time = TimeSpan.FromSeconds(G.stageSaveData.stageStatistics.clearTime);
                // Only the Hours part of the TimeSpan is shown, so whole days are dropped: 90061
                // seconds (1 day 1:01:01) shows as "01:01:01".
                clearTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
			}


			if (sessionScore != null)
			{
				sessionScore.text = G.session.statistics.score.ToString();
			}
			if (killedZombieTotalCount != null) 
			{
				killedZombieTotalCount.text = G.session.statistics.killedZombieCount.ToString();
			}
			if (shootingTotalCount != null) 
			{
				shootingTotalCount.text = G.session.statistics.shootingCount.ToString();
			}
			if (totalClearTime != null)
			{
				TimeSpan time = TimeSpan.FromSeconds(G.session.statistics.clearTime);
                totalClearTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
			}
			if (averageGrade != null)
			{
				GM.DebugLog("average grade: " + G.session.statistics.grade);
				averageGrade.text = G.session.statistics.grade;
			}
			
			if (wallEnergyPercent != null)
			{
				wallEnergyPercent.text = G.stageSaveData.stageStatistics.wallEnergyPercent.ToString();
			}

			GM.DebugLog("sharedOnFacebook: " + GM.Instance.session.sharedOnFacebook);
			// Screenshot.facebookShareCallback sets this flag after a successful share, so the
			// share button stays disabled once sharing has succeeded.
			if (facebook != null && G.session.sharedOnFacebook)
			{
				facebook.isEnabled = false;
			}
			
			// The best-score update runs only when the layout has a bestIcon, so a result scene
			// without one never records a new best.
			if (bestIcon != null)
			{
				if (G.isBestScore(G.session.statistics.score))
				{
					// The previous best and its day are copied before being overwritten, so they
					// still hold the old record afterwards.
					G.saveData.prevBestScore = G.saveData.bestScore;
					G.saveData.prevBestScoreAcquisitionSurvivalDay = G.saveData.bestScoreAcquisitionSurvivalDay;
					G.saveData.bestScore = G.session.statistics.score;
					if (Application.loadedLevelName.Equals("ResultSuccess") || Application.loadedLevelName.Equals("ResultComplete"))
					{
						// Uses the same plus-one day rule as the surviveDays label above, so the
						// stored day matches what is shown.
						G.saveData.bestScoreAcquisitionSurvivalDay = G.stageSaveData.surviveDays + 1;
					}
					else
					{
						G.saveData.bestScoreAcquisitionSurvivalDay = G.stageSaveData.surviveDays;
					}


					// A new best of 0 is still recorded but shows no icon.
					if (G.session.statistics.score > 0)
						bestIcon.gameObject.SetActive(true);
				}
			}
			
			if (GM.db.isSurvival)
			{
				if (okButton != null)
				{
					okButton.gameObject.SetActive(false);
				}
				if (survivalLogo != null)
				{
					survivalLogo.gameObject.SetActive(true);
				}
				if (normalLogo != null)
				{
					normalLogo.gameObject.SetActive(false);
				}
				if (nextButton != null)
				{
					nextButton.gameObject.SetActive(true);
				}

				if (leaderboardButton != null)
				{
					if (!G.session.scoreUploaded)
						leaderboardButton.gameObject.SetActive(true);
				}
				
				if (facebook != null)
				{
					if (G.session.sharedOnFacebook)
					{
						facebook.isEnabled = false;
					}
					else
					{
						facebook.isEnabled = true;
					}
				}
				
				if (snoozewrapper != null)
				{
					snoozewrapper.gameObject.SetActive(false);
				}
				
				if (survivalOkButton != null)
				{
					survivalOkButton.gameObject.SetActive(true);
				}
				
				if (vhsWrapper != null)
				{
					vhsWrapper.gameObject.SetActive(false);
				}
				
				if (resultWrapper != null)
				{
					Vector3 localPosition = resultWrapper.transform.localPosition;
					// Moves the panel down 170 units from its current position, so each run of
					// Start in survival mode shifts it again.
					resultWrapper.transform.localPosition = new Vector3(localPosition.x, localPosition.y - 170f, localPosition.z);
				}
				
				if (exitButton != null)
				{
					exitButton.gameObject.SetActive(true);
				}
				
			}
			else
			{
				if (okButton != null)
				{
					okButton.gameObject.SetActive(true);
				}
				if (survivalLogo != null)
				{
					survivalLogo.gameObject.SetActive(false);
				}
				if (normalLogo != null)
				{
					normalLogo.gameObject.SetActive(true);
				}
				if (nextButton != null)
				{
					nextButton.gameObject.SetActive(false);
				}
				
				if (leaderboardButton != null)
				{
					leaderboardButton.gameObject.SetActive(false);
				}
				
				if (vhsWrapper != null)
				{
					// This branch only turns the VHS panel on, so its inactive state comes from
					// the scene when no new movie is unlocked.
					if (G.hasNewUnlockedMovie())
					{
						vhsWrapper.gameObject.SetActive(true);
					}
				}
				
				if (snoozewrapper != null)
				{
					snoozewrapper.gameObject.SetActive(true);
				}
			}
		}



		private void setNextStage()
		{
			if (!GM.db.isSurvival)
			{
				// Copies the alarm fields into a fresh Alarm so the stage data holds its own
				// object and not the previous instance.
				Alarm alarm = new Alarm();
				alarm.amPm = G.stageSaveData.alarm.amPm;
				alarm.hour = G.stageSaveData.alarm.hour;
				alarm.minute = G.stageSaveData.alarm.minute;
				alarm.snoozeCount = G.stageSaveData.alarm.snoozeCount;
				
				G.stageSaveData.alarm = alarm;
			}
			// Passes the current stage count as the new stage's index, e.g. 3 existing stages give
			// index 3.
			G.session.stageSaveDatas.Add(G.makeNewStageSaveData(G.session.stageSaveDatas.Count));
		}
		

		private void saveStageSaveData()
		{
			G.save();
		}
		
		private void saveSurvivalStageData()
		{
			G.saveSurvival();
		}
		
		
		private void startNewSession()
		{
			Session session = G.makeNewSession();
			G.saveData.sessions.Add(session);
			StageSaveData stageSaveData = G.makeNewStageSaveData(G.session.stageSaveDatas.Count);
			session.stageSaveDatas.Add(stageSaveData);
			
			G.save();
		}

		private void resetSnoozeCount()
		{
			G.lastActivatedAlarmInfo.resetSnoozeCount();
		}

		private void playClearSound()
		{
			// Takes the clip from the PlayMaker FSM variable; the cast throws if that variable
			// does not hold an AudioClip.
			AudioClip audioClip = (AudioClip)fsm.FsmVariables.GetFsmObject("zombie_clear2").Value;
			G.playOneShotSound(audioClip);
		}

		private void playFailSound()
		{
			AudioClip audioClip = (AudioClip)fsm.FsmVariables.GetFsmObject("zombie_fail2").Value;
			G.playOneShotSound(audioClip);
		}
		
		public void goToTheProperMain()
		{
			if (GM.db.isSurvival)
			{
				G.loadScene("SurvivalMain", false, false);
			}
			else
			{
				G.quitOrMain();
			}
		}
		
		public void properSaveStageData()
		{
			if (GM.db.isSurvival)
			{
				saveSurvivalStageData();
			}
			else
			{
				saveStageSaveData();
			}
		}
		
		public void properStartNewSession()
		{
			if (GM.db.isSurvival)
			{
				startSurvivalNewSession();
			}
			else
			{
				startNewSession();
			}
		}
		

		private void startSurvivalNewSession()
		{
			Session session = G.makeNewSession();
			G.saveData.sessions.Add(session);
			StageSaveData stageSaveData = G.makeNewStageSaveData(G.session.stageSaveDatas.Count);
			session.stageSaveDatas.Add(stageSaveData);
			
			G.saveSurvival();
		}
		
		private void setFailureDescription()
		{
			if (failureDescription != null)
			{
				// Uses the label's own text as the format string: {0} gets the session's survive
				// days and {1} a random number from 1 to 998, since Next's upper bound is
				// exclusive. After one run the placeholders are gone, so a second call changes
				// nothing.
				failureDescription.text = string.Format(failureDescription.text, G.session.statistics.surviveDays, new System.Random().Next(1, 999));
			}
		}
		
		private void checkPurchaseSurvivalMode()
		{
			G.checkPurchaseSurvivalMode();
		}


		private void goToLeaderboardInput()
		{
			// Stores the current scene name before leaving so the leaderboard scene can read which
			// result scene it came from.
			PlayerPrefs.SetString("prevSceneNameLeaderboard", Application.loadedLevelName);
			G.loadScene("LeaderboardInput", false, true);
		}

		private void goToVhsList()
		{
			G.loadScene("VhsList", false, true);
		}


		
		private void OnDestroy()
		{
			//try to set back to original bgm volume
			if (!(GM.db.isSurvival))
			{
				// The client volume is restored only in normal mode; survival mode leaves it as it
				// is.
				G.backToPreviousClientVolume();
			}
		}

		private void showExitConfirmDialog()
		{
			Localization loc = Localization.instance;
			NativeAlertDialog.showAlertDialog(loc.Get("RESULT_SUCCESS_EXIT_TITLE"), loc.Get("RESULT_SUCCESS_EXIT_MESSAGE"),
			                                  loc.Get("RESULT_SUCCESS_EXIT_YES"), loc.Get("RESULT_SUCCESS_EXIT_NO"), NativeAlertDialogCallback);
		}

		private void NativeAlertDialogCallback(int index)
		{
			// Index 0 is the first button passed above (RESULT_SUCCESS_EXIT_YES): the next stage
			// is queued, the save is written and the main scene is loaded. Any other index does
			// nothing.
			if (index == 0)
			{
				setNextStage();
				saveStageSaveData();
				goToTheProperMain();
			}
		}
	}

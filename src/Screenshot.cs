/*
 * Captures the screen for a Facebook share. takeScreenshot marks an upload in progress, hides the
 * objects in hides, removes an old capture and starts the capture. The checkSavedScreenshot
 * coroutine then checks every 0.02 s until the file exists, shows the hidden objects again, turns
 * on the loading view and asks AndroidManager to open a Facebook session with this object's name.
 * facebookShareCallback takes the result, reports it in a native dialog and clears the upload
 * flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	public class Screenshot : MonoBehaviour {
		
		public GameObject[] hides;

		private bool isUploading;
		
		private IEnumerator checkSavedScreenshot(string filename)
		{
			// The first check waits 0.02 s, and each miss starts a new coroutine that waits again,
			// so the check repeats until the file appears with no limit.
			yield return new WaitForSeconds(.02f);
			string path = System.IO.Path.Combine(Application.persistentDataPath, filename);
			GM.DebugLog("store path: " + path);
			
			if (System.IO.File.Exists(path))
			{
				foreach (GameObject go in hides)
				{
					//activate again
					go.SetActive(true);
					GM.DebugLog("show gameobject: " + go.name);
				}

				GM.DebugLog("screenshot saved: " + DateTime.Now);
				GM.Instance.showLoading(true);

				string gameObjectName = gameObject.name;
				
				Localization loc = Localization.instance;
				string facebookShareMessage = loc.Get("FACEBOOK_SHARE_MESSAGE");

				AndroidManager.getInstance().makeFacebookSession(gameObjectName, facebookShareMessage);
			}
			else
			{
				StartCoroutine("checkSavedScreenshot", filename);
			}
		}

		private void facebookShareCallback(string success)
		{
			// The loading view is hidden even for an unexpected callback; the isUploading check
			// only stops a second report for one share.
			GM.Instance.showLoading(false);
			
			if (!isUploading)
			{
				return;
			}
			
			Localization loc = Localization.instance;
			string dialogConfirmButtonTitle = loc.Get("DIALOG_CONFIRM");
			
			// Only the exact string "1" counts as success; any other value gives the failure
			// dialog.
			if (success == "1")
			{
				string title = loc.Get("FB_SHARE_SUCCESS");
				
				NativeAlertDialog.showAlertDialog(title, string.Empty, dialogConfirmButtonTitle, null);
				
				// Looks the button up by scene name; a scene without "FacebookButton" makes the
				// next line throw before sharedOnFacebook is set.
				GameObject shareButton = GameObject.Find("FacebookButton");
				UIImageButton imageButton = shareButton.GetComponent<UIImageButton>();
				imageButton.isEnabled = false;
				// ResultSetting reads this flag to keep the share button disabled.
				GM.Instance.session.sharedOnFacebook = true;
				GM.DebugLog("sharedOnFacebook: " + GM.Instance.session.sharedOnFacebook);
			}
			else
			{
				string title = loc.Get("FB_SHARE_FAILED");
				string message = loc.Get("FB_SHARE_FAILED_MESSAGE");
				
				NativeAlertDialog.showAlertDialog(title, message, dialogConfirmButtonTitle, null);
			}
			
			isUploading = false;
		}
		
		private void takeScreenshot()
		{
			isUploading = true;
			GM.DebugLog("start: " + DateTime.Now);
			foreach (GameObject go in hides)
			{
				go.SetActive(false);
				GM.DebugLog("hide gameobject: " + go.name);
			}
		
			string filename = "screenshot.png";
			AndroidManager.getInstance().callJavaMethod("persistentDataPath", Application.persistentDataPath);
			// A relative file name is written under persistentDataPath, which is where
			// checkSavedScreenshot looks; an earlier capture's file is removed first, so only
			// this capture's file ends the wait.
			System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, filename));
			Application.CaptureScreenshot(filename);
			StartCoroutine("checkSavedScreenshot", filename);
		}
		
	}

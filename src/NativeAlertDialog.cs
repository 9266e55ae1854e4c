/*
 * Links C# code to a native Android alert dialog through one scene object that sets itself as the
 * static instance in Awake. Each static showAlertDialog overload stores its arguments and callback
 * on that instance and passes its GameObject name to AndroidManager. alertDialogButtonClicked
 * takes the pressed button index as a string and hands it to the stored callback. Because only one
 * callback is kept, a newer dialog replaces the callback of one still open.
 */
using UnityEngine;

	public delegate void NativeAlertDialogCallback(int index);
	public class NativeAlertDialog : MonoBehaviour {
		
		private string gameObjectName;
		
		private static NativeAlertDialog _instance;
		
		public static NativeAlertDialog Instance
		{
			get
			{
				return _instance;
			}
		}
		
		/// <summary>
		/// Must run before any showAlertDialog call, since the static methods dereference _instance
		/// without a null check.
		/// </summary>
		private void Awake()
		{
			gameObjectName = gameObject.name;
			_instance = this;
		}

		private string title
		{
			get;
			set;
		}

		private string message
		{
			get;
			set;
		}

		private string firstButtonTitle
		{
			get;
			set;
		}

		private string secondButtonTitle
		{
			get;
			set;
		}

		private NativeAlertDialogCallback callback
		{
			get;
			set;
		}
		
		
		public static void showAlertDialog(string title, string message, string firstButtonTitle, string secondButtonTitle, NativeAlertDialogCallback callback)
		{
			_instance.title = title;
			_instance.message = message;
			_instance.firstButtonTitle = firstButtonTitle;
			_instance.secondButtonTitle = secondButtonTitle;
			_instance.callback = callback;
			AndroidManager.getInstance().showNativaAlertDialogTwoButton(title, message, firstButtonTitle, secondButtonTitle, _instance.gameObjectName);
		}
		
		public static void showAlertDialog(string title, string message, string confirmButtonTitle, NativeAlertDialogCallback callback)
		{
			_instance.title = title;
			_instance.message = message;
			// The one-button form does not clear secondButtonTitle, so a value from an earlier
			// two-button call stays stored.
			_instance.firstButtonTitle = confirmButtonTitle;
			_instance.callback = callback;
			AndroidManager.getInstance().showNativaAlertDialogOneButton(title, message, confirmButtonTitle, _instance.gameObjectName);
		}
		
		
		private void alertDialogButtonClicked(string buttonIndexStr)
		{
			// Expects a plain integer string; anything else makes int.Parse throw before the
			// callback runs. A null callback means the click is ignored.
			int buttonIndex = int.Parse(buttonIndexStr);
			GM.DebugLog(string.Format("alertDialogButtonClicked buttonIndex:{0}", buttonIndex));

			if (callback != null)
			{
                callback(buttonIndex);
			}
		}
	}

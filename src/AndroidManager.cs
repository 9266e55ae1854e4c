/*
 * Wraps a Java-side alarm service so Unity code can schedule and cancel alarms, change device
 * volume, show native dialogs and start purchase or sharing flows. A single component is created
 * on demand on its own GameObject. Awake reads the current activity from Unity's player class,
 * gets the service through its static getInstance and passes it the activity with setContext. Most
 * wrappers return early, or return false, null or 0, when the service reference was never set, so
 * callers receive those defaults instead of a result.
 */
using UnityEngine;

public class AndroidManager : MonoBehaviour {
	/********** External references **********/
	// (none)
	/******************************/
	
	/********** Internal members **********/
	private static AndroidManager instance;
	private AndroidJavaObject androidContext;
	private AndroidJavaObject alarmService;
	/**********************************/

	public static AndroidManager getInstance () {
		// On the first call this builds a GameObject named "AndroidManager" and adds the
		// component. AddComponent runs Awake at once, so the service is already set up when the
		// instance is returned.
		if ( instance == null ) {
			instance = new GameObject ( "AndroidManager" ).AddComponent<AndroidManager> ();
		}

		return instance;
	}
	
	void Awake () {
		// The running activity comes from the static currentActivity field of Unity's player
		// class. The service receives it as context before any other call is made.
		AndroidJavaClass jc = new AndroidJavaClass ( "com.unity3d.player.UnityPlayer" );
		androidContext = jc.GetStatic<AndroidJavaObject> ( "currentActivity" );

		GM.DebugLog ( androidContext );
		
		// 안드로이드에서만 객체를 초기화 한다.
		AndroidJavaClass alarmServiceClass = new AndroidJavaClass ( "kr.melbelix.zombiealarm.AlarmService" );
		
		if ( alarmServiceClass != null ) {
			// The service object is fetched through a static getInstance call. setContext runs
			// right after, before any wrapper below can reach it.
			alarmService = alarmServiceClass.CallStatic<AndroidJavaObject> ( "getInstance" );
			alarmService.Call ( "setContext", androidContext );
			
			GM.DebugLog ( alarmService );
		}
	}

	/*
	 * Generic method to call java plugins.
	 */
	public void callJavaMethod ( string methodName, string amPm, int hour, int minute ) {
		// The Java method is looked up by its name and the argument types, so the name and these
		// string, int and int arguments must match a method on the service.
		if ( alarmService == null ) return;
		
		alarmService.Call ( methodName, amPm, hour, minute );
	}
	
    public void callJavaMethod(string methodName)
    {
        if (alarmService == null) return;

        alarmService.Call(methodName);
    }

    public void callJavaMethod(string methodName,string message)
    {
        if (alarmService == null) return;

        alarmService.Call(methodName,message);
    }


    public void callJavaMethod(string methodName, int minute)
    {
        if (alarmService == null) return;

        alarmService.Call(methodName,minute);
    }

    /// <summary>
    /// False is also returned when the service is missing, so a false result does not prove that
    /// the Java method ran.
    /// </summary>
    public bool callJavaMethodWithBooleanResult(string methodName)
    {
        if (alarmService == null) return false;

        return alarmService.Call<bool>(methodName);
    }

    public string callJavaMethodWithStringResult(string methodName)
    {
        if (alarmService == null) return null;

        return alarmService.Call<string>(methodName);
    }
  
    
	/// <summary>
	/// The static method is called through the service object's class, not on the instance.
	/// </summary>
	public void callStaticJavaMethod( string methodName, string temp) {
		if ( alarmService == null ) return;
		
		alarmService.CallStatic ( methodName, temp );
	}

	private void instantAlarmForAndroid ( int second ) {
		if ( alarmService == null ) return;
		
		alarmService.Call ( "instantAlarm", second );
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
    }
    
    void gameOrSnooze ( string temp ) {
		GM.DebugLog ( "gameOrSnooze() called!!" );
		
		// 다이얼로그를 띄우는 것은 메인액티비티 메소드로 처리한다. (플러그인에서 처리하면 이슈가 발생함)
	    alarmService.Call ( "gameOrSnooze" );
    }
    
	// 스누즈 시간을 1초로 ...  for test
	public void instantAlarm ( int second ) {
		// The second count is passed unchanged to the service's instantAlarm method.
		instantAlarmForAndroid ( second );
	}

	/// <summary>
	/// The service is told with gameStarted before the Game scene load begins. The string argument
	/// is ignored.
	/// </summary>
	void startGame ( string temp ) {
		GM.DebugLog ( "startGame() called!!" );
		callJavaMethod ( "gameStarted" );
		
		// Survival mode is also play mode.
		// So load Game scene.
		GM.Instance.loadScene ( "Game", false, false );
	}
    
    /****************
     * IAP Plugin   *
     ****************/
     
    public void makeFacebookSession ( string gameObjectName, string facebookShareMessage ) {
        if ( alarmService == null ) {
            return;
        }

        alarmService.Call ( "makeFacebookSession", gameObjectName, facebookShareMessage );
    }
    
    public void purchaseSurvivalMode () {
		if ( alarmService == null ) {
			return;
		}
	
        alarmService.Call ( "purchaseSurvivalMode" );
	}
	
    /*
     * Get current client volume and adjust client volume to (alarmVolume / 100).
     */
    public int getClientVolumeAndSetVolume ( float alarmVolume ) {
    	// Returns 0 when the service is missing. In AlarmSetting.playAlarmSound this value is
    	// stored as clientVolume, to be handed back to setVolume later.
    	if ( alarmService == null ) {
			return 0;
		}
	
        return alarmService.Call<int> ( "getClientVolumeAndSetVolume", alarmVolume );
	}
	
    /*
     * Adjust client volume for restore purpose.
     */
    public void setVolume ( int clientVolume ) {
    	// Takes the client volume returned earlier by getClientVolumeAndSetVolume and gives it
    	// back to the service.
    	if ( alarmService == null ) {
			return;
		}
	
        alarmService.Call ( "setVolume", clientVolume );
	}
	
	/*
	 * Register normal alarm
	 */
	public string registerAlarm ( string alarmTimeStr, int repeatDayFlag ) {
    	// The key string returned by the service is what unregisterAlarm expects later. It is null
    	// when the service is missing, which means nothing was registered.
    	if ( alarmService == null ) {
			return null;
		}
	
        string retKey = alarmService.Call<string> ( "registerAlarm", alarmTimeStr, repeatDayFlag );

        GM.DebugLog ( "retKey: " + retKey );
        
        return retKey;
	}
	
	/*
	 * Unregist normal alarm
	 */
	public void unregisterAlarm ( string normalAlarmSystemKey ) {
    	if ( alarmService == null ) {
			return;
		}
	
        alarmService.Call ( "unregisterAlarm", normalAlarmSystemKey );
	}
	
	public void showNativaAlertDialogTwoButton ( string title, string message, string firstButtonTitle, string secondButtonTitle, string gameObjectName ) {
    	if ( alarmService == null ) {
			return;
		}

        alarmService.Call ( "showNativaAlertDialogTwoButton", title, message, firstButtonTitle, secondButtonTitle, gameObjectName );
	}

	public void showNativaAlertDialogOneButton ( string title, string message, string confirmButtonTitle, string gameObjectName ) {
		if ( alarmService == null ) {
			return;
		}
	
		alarmService.Call ( "showNativaAlertDialogOneButton", title, message, confirmButtonTitle, gameObjectName );
	}
}

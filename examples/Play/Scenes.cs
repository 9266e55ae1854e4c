/*
 * Builds each scene's and prefab's objects for the example host. Register maps prefab paths and
 * scene names to builder methods that Engine calls, and FirstScene makes the GM object whose Start
 * then loads Main. Builders create bare GameObjects, attach the game's scripts, and use Wired to
 * give public widget fields children named after the fields, so lookups by name or path match
 * those field names. Scenes fetch prefabs through Engine.Prefab, so Register has to run before
 * FirstScene, as Host.Start does.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The engine's part that scenes and prefabs would play: builds each scene's objects when it loads,
/// with just the objects, names, tags and widgets its scripts look up. A widget assigned to a public
/// field is a child named after the field.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Spelling and order matter here. Each name forms a prefab path "Prefabs/Zombies/&lt;name&gt;"
	/// and, in Game, the name of the ZombieSpawner FSM variable that holds that prefab. The order
	/// also matches ZombieAction.typeNames with "Zombie" appended.
	/// </summary>
	static readonly string[] zombieNames = { "normalZombie", "helmetZombie", "butcherZombie", "dogZombie", "swazZombie", "shepherdZombie", "bossZombie", "fooZombie", "barZombie" };
	/// <summary>
	/// All three share the Result builder, which tells failure apart by the loaded level name.
	/// </summary>
	static readonly string[] resultScenes = { "ResultSuccess", "ResultFailure", "ResultComplete" };

	/// <summary>
	/// Only records builders; the lambdas and methods run later, when Engine loads a scene or asks
	/// for a prefab.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterPrefab("Prefabs/GameBackground/GameBackground", GameBackground);
		Engine.RegisterPrefab("Prefabs/ClockLoadingIndicator", () => Tree("ClockLoadingIndicator", "Clock", "HourHands", "MinuteHands"));
		Engine.RegisterPrefab("Prefabs/AlarmSetting/Day", Day);
		Engine.RegisterPrefab("Prefabs/MovieList/MovieContent", () => { GameObject g = Wired<MovieItem>(new GameObject("MovieContent")).gameObject; g.AddComponent<MovieContentButton>(); return g; });
		Engine.RegisterPrefab("Prefabs/Story/StoryItem", () => Tree("StoryItem", "Chapter", "Title", "AcquireDate", "StoryImage", "NewMark").AddComponent<StoryItem>().gameObject);
		Engine.RegisterPrefab("Prefabs/dummy/effect", () => new GameObject("effect").AddComponent<tk2dSpriteAnimator>().gameObject);
		Engine.RegisterPrefab("Prefabs/Main/AlarmItem", AlarmItem);
		Engine.RegisterPrefab("Prefabs/History/HistoryItem", HistoryItem);
		Engine.RegisterPrefab("Prefabs/History/DeadLine", () => new GameObject("DeadLine"));
		Engine.RegisterPrefab("Prefabs/Leaderboard/CountryFlagItem", () => Tree("CountryFlagItem", "CountryNameLabel", "CountryFlagSprite").AddComponent<CountryFlagItem>().gameObject);
		Engine.RegisterPrefab("Prefabs/Leaderboard/LeaderboardItem", () => LeaderboardItem("LeaderboardItem"));
		// The copy into name gives each lambda its own captured variable. If the lambdas captured
		// i, every one would read i after the loop ends, which is 9 and out of range for
		// zombieNames.
		for (int i = 0; i < zombieNames.Length; i++)
		{
			string name = zombieNames[i];
			Engine.RegisterPrefab("Prefabs/Zombies/" + name, () => Zombie(name));
		}

		// Some scene names share one builder (AlarmSetting and AlarmRepeatDaySetting, Game and
		// Tutorial, VhsList and VhsDescription), so both names get the same objects.
		Engine.RegisterScene("Main", MainScene);
		Engine.RegisterScene("AlarmSetting", AlarmSetting);
		Engine.RegisterScene("AlarmRepeatDaySetting", AlarmSetting);
		Engine.RegisterScene("Game", Game);
		Engine.RegisterScene("Tutorial", Game);
		foreach (string scene in resultScenes)
			Engine.RegisterScene(scene, Result);
		Engine.RegisterScene("HistoryList", HistoryList);
		Engine.RegisterScene("VhsList", Movies);
		Engine.RegisterScene("VhsDescription", Movies);
		Engine.RegisterScene("Story", Story);
		Engine.RegisterScene("SurvivalMain", () => Label(null, "SurvivalMain", "SURVIVAL"));
		Engine.RegisterScene("LeaderboardInput", LeaderboardInput);
		Engine.RegisterScene("SurvivalScore", SurvivalScore);
	}

	/// <summary>
	/// The first scene: GM's object, kept across scene loads.
	/// </summary>
	public static GameObject FirstScene()
	{
		// GM reaches these components with GetComponent on itself: AudioSource for music and
		// one-shots, MainBackgroundLoader, and ClockLoadingIndicator for showLoading. They
		// therefore have to sit on this same object.
		GameObject gm = new GameObject("GM");
		gm.AddComponent<AudioSource>();
		gm.AddComponent<GM>();
		gm.AddComponent<MainBackgroundLoader>();
		gm.AddComponent<ClockLoadingIndicator>();
		gm.AddComponent<NativeAlertDialog>();
		gm.AddComponent<DontDestroyOnLoad>();
		return gm;
	}

	#region helpers
	static GameObject Make(string name, GameObject parent)
	{
		GameObject g = new GameObject(name);
		if (parent != null)
			g.transform.parent = parent.transform;
		return g;
	}

	static GameObject Label(GameObject parent, string name, string text)
	{
		GameObject g = Make(name, parent);
		g.AddComponent<UILabel>().text = text;
		return g;
	}

	/// <summary>
	/// A root with one child widget per name: a name ending in Label, Date, Title or Chapter gets a
	/// UILabel, any other a UISprite.
	/// </summary>
	static GameObject Tree(string root, params string[] children)
	{
		GameObject g = new GameObject(root);
		foreach (string child in children)
		{
			// For example, Tree("StoryItem", "Chapter", "Title", "AcquireDate", "StoryImage",
			// "NewMark") gives empty labels Chapter, Title and AcquireDate, and sprites StoryImage
			// and NewMark.
			if (child.EndsWith("Label") || child.EndsWith("Date") || child == "Title" || child == "Chapter")
				Label(g, child, "");
			else
				Make(child, g).AddComponent<UISprite>();
		}
		return g;
	}

	/// <summary>
	/// Adds T to g and gives each of its public widget or GameObject fields a child named after the
	/// field (fields named in skip, and prefab fields, are left to the caller).
	/// </summary>
	static T Wired<T>(GameObject g, params string[] skip) where T : Component
	{
		// Only public instance fields are visited; fields that are neither GameObject nor
		// Component are left as they are. A skipped field keeps its default, so on success results
		// deadIllust and failureDescription stay unset. Prefab fields are assigned after the call,
		// as MainScene does with itemPrefab.
		T component = g.AddComponent<T>();
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (Array.IndexOf(skip, field.Name) >= 0 || field.Name.EndsWith("Prefab"))
				continue;
			if (field.FieldType == typeof(GameObject))
				field.SetValue(component, Make(field.Name, g));
			else if (typeof(Component).IsAssignableFrom(field.FieldType))
				field.SetValue(component, Make(field.Name, g).AddComponent(field.FieldType));
			// Each sprite's spriteName becomes its field name, so Host's show prints the field
			// name in brackets for it.
			if (field.GetValue(component) is UISprite)
				((UISprite)field.GetValue(component)).spriteName = field.Name;
		}
		return component;
	}

	/// <summary>
	/// Collider depth is always 1, and the same object is returned so calls can chain, as Zombie
	/// and Game do.
	/// </summary>
	static GameObject Box(GameObject g, float width, float height, string tag)
	{
		g.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
		g.tag = tag;
		return g;
	}

	static GameObject ExitButton()
	{
		return new GameObject("ExitButton").AddComponent<ExitButton>().gameObject;
	}
	#endregion

	#region prefabs
	/// <summary>
	/// Built inactive, so Host's Find and Show pass over it until something activates it.
	/// </summary>
	static GameObject GameBackground()
	{
		GameObject g = new GameObject("GameBackground");
		Make("CenterBackground", g).AddComponent<tk2dSprite>();
		Make("TopBackground", g).AddComponent<tk2dSlicedSprite>();
		Make("BottomBackground", g).AddComponent<tk2dSlicedSprite>();
		Make("Filter", g).AddComponent<tk2dSprite>();
		Make("tk2dCameraForUIScene", g).AddComponent<tk2dCamera>();
		g.AddComponent<DontDestroyOnLoad>();
		g.SetActive(false);
		return g;
	}

	static GameObject Day()
	{
		GameObject g = new GameObject("Day");
		Box(g, 60, 60, "Untagged");
		// Wired fills DayItem.label before UILocalize is added to that label's object; the 60 by
		// 60 collider stays untagged.
		DayItem day = Wired<DayItem>(g);
		day.label.gameObject.AddComponent<UILocalize>();
		return g;
	}

	static GameObject AlarmItem()
	{
		AlarmItem item = Wired<AlarmItem>(new GameObject("AlarmItem"));
		// Each day label's text is the first three letters of its child name in capitals: sunLabel
		// becomes "SUN", thuLabel "THU".
		foreach (UILabel day in new[] { item.sunLabel, item.monLabel, item.tueLabel, item.wedLabel, item.thuLabel, item.friLabel, item.satLabel })
			day.text = day.name.Substring(0, 3).ToUpper();
		item.colon.text = ":";
		return item.gameObject;
	}

	static GameObject HistoryItem()
	{
		GameObject g = new GameObject("HistoryItem");
		GameObject content = Make("content", g);
		HistoryItem item = g.AddComponent<HistoryItem>();
		// Built without Wired. Every public field of HistoryItem gets a child under content
		// holding a component of the field's type, so each such field has to be a Component type.
		foreach (FieldInfo field in typeof(HistoryItem).GetFields())
			field.SetValue(item, Make(field.Name, content).AddComponent(field.FieldType));
		DragContentOptimizer optimizer = g.AddComponent<DragContentOptimizer>();
		optimizer.objectForHiding = content;
		// The background sprite is a child of the root, not of content, so hiding content leaves
		// the sprite used for the visibility test in place.
		optimizer.spriteForVisibleTest = Make("background", g).AddComponent<UISprite>();
		return g;
	}

	static GameObject LeaderboardItem(string name)
	{
		// The same tree serves the list prefab and MyLeaderboardItem in SurvivalScore; only the
		// root name differs.
		return Tree(name, "DayLabel", "NameLabel", "RankLabel", "ScoreLabel", "EmptyLabel", "FlagSprite", "RankSprite", "Background").AddComponent<LeaderboardItem>().gameObject;
	}

	static GameObject Zombie(string name)
	{
		GameObject g = Box(new GameObject(name), 80, 120, "zombie");
		g.AddComponent<PlayMakerFSM>();
		g.AddComponent<ZombieAction>();
		return g;
	}
	#endregion

	#region scenes
	static void MainScene()
	{
		MainSetting main = Wired<MainSetting>(new GameObject("MainSetting"));
		main.movieNewIcon.gameObject.SetActive(false);
		main.wavePrefix.text = "WAVE";
		main.totalScorePrefix.text = "SCORE";

		AlarmListSetting list = Wired<AlarmListSetting>(new GameObject("AlarmListSetting"));
		// itemPrefab ends in Prefab, so Wired left it unset; it is assigned here from the
		// AlarmItem builder.
		list.itemPrefab = Engine.Prefab("Prefabs/Main/AlarmItem");

		GameObject remain = new GameObject("SetRemainTime");
		// The three remaining-time labels share the tag remainTimeLabel and exist before
		// SetRemainTime is added.
		foreach (string part in new[] { "RemainHour", "RemainMinute", "RemainSecond" })
			Label(remain, part, "").tag = "remainTimeLabel";
		remain.AddComponent<SetRemainTime>();

		GameObject instant = new GameObject("InstantAlarm");
		Label(instant, "seconds", "3");
		instant.AddComponent<InstantAlarm>();

		Lionell();
	}

	static void Lionell()
	{
		// The skeleton data gets three animations named stand, success and wave before
		// LionellSpineManager is added. It is used by MainScene and by the success and complete
		// results.
		SkeletonAnimation skeleton = new GameObject("Lionell").AddComponent<SkeletonAnimation>();
		skeleton.skeletonDataAsset = new SkeletonDataAsset();
		skeleton.skeletonDataAsset.animations.Add(new Spine.Animation("stand", 1.0f));
		skeleton.skeletonDataAsset.animations.Add(new Spine.Animation("success", 1.5f));
		skeleton.skeletonDataAsset.animations.Add(new Spine.Animation("wave", 2.0f));
		skeleton.gameObject.AddComponent<LionellSpineManager>();
	}

	static void AlarmSetting()
	{
		GameObject g = new GameObject("AlarmSetting");
		g.tag = "gm";
		g.AddComponent<AudioSource>();
		AlarmSetting setting = Wired<AlarmSetting>(g);
		// Both toggles carry their own PlayMakerFSM, and the four day-range toggles below share
		// group 1.
		setting.soundToggle.gameObject.AddComponent<PlayMakerFSM>();
		setting.vibrationToggle.gameObject.AddComponent<PlayMakerFSM>();
		setting.noRepeatAlarmLabel.text = "No repeat";
		setting.iphoneWarningLabel.gameObject.SetActive(false);
		foreach (UIToggle toggle in new[] { setting.allDaysToggle, setting.weekDaysToggle, setting.weekendsToggle, setting.dummyToggle })
			toggle.group = 1;
	}

	static void Game()
	{
		GameObject camera = new GameObject("Main Camera");
		// Tagged MainCamera so Camera.main resolves to it; Host's tap turns an object's world
		// position into a screen point through this camera.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 0, -10);
		new GameObject("UICamera").AddComponent<Camera>();

		GameObject background = Box(new GameObject("Background"), 4000, 4000, "gameBackground");
		background.transform.position = new Vector3(0, 0, 1000);
		background.AddComponent<PlayMakerFSM>();
		new GameObject("TopBackground");
		new GameObject("BottomBackground");

		PlayMakerFSM spawner = new GameObject("ZombieSpawner").AddComponent<PlayMakerFSM>();
		foreach (string name in zombieNames)
			spawner.FsmVariables.GetFsmGameObject(name).Value = Engine.Prefab("Prefabs/Zombies/" + name);

		GameObject hero = new GameObject("Hero");
		hero.AddComponent<tk2dSpriteAnimator>();
		hero.AddComponent<FirearmEvent>();

		GameObject gameManager = new GameObject("GameManager");
		gameManager.AddComponent<PlayMakerFSM>();
		gameManager.AddComponent<AudioSource>();
		gameManager.AddComponent<AlarmSetting>();
		// alarmSetting is skipped, so SetStage gets no child for it; the scene's AlarmSetting
		// component is the one added to GameManager just above. The snooze button child is
		// renamed, so name lookups use SnoozeButton rather than the field name.
		SetStage stage = Wired<SetStage>(gameManager, "alarmSetting");
		stage.gameOverDialog.SetActive(false);
		stage.snoozeButton.AddComponent<SnoozeButton>();
		stage.snoozeButton.name = "SnoozeButton";

		// gameManager is skipped and then pointed at the GameManager object instead of a new
		// child.
		GameUiSetting ui = Wired<GameUiSetting>(new GameObject("GameUiSetting"), "gameManager");
		ui.gameManager = gameManager;
		ui.boosterDialog.AddComponent<PlayMakerFSM>();
		Box(ui.alphaIcon.gameObject, 100, 100, "ngui").AddComponent<PlayMakerFSM>();
		ui.alphaIcon.transform.position = new Vector3(560, 300, -100);

		new GameObject("CappedSoundManager").AddComponent<CappedSoundManager>();
	}

	static void Result()
	{
		GameObject g = new GameObject("ResultSetting");
		PlayMakerFSM fsm = g.AddComponent<PlayMakerFSM>();
		fsm.FsmVariables.GetFsmObject("zombie_clear2").Value = new AudioClip();
		fsm.FsmVariables.GetFsmObject("zombie_fail2").Value = new AudioClip();
		// Only the failure scene gets deadIllust and failureDescription, the latter with a
		// localize key.
		bool failure = Application.loadedLevelName == "ResultFailure";
		ResultSetting result = failure ? Wired<ResultSetting>(g) : Wired<ResultSetting>(g, "deadIllust", "failureDescription");
		result.facebook.name = "FacebookButton";
		if (failure)
			result.failureDescription.gameObject.AddComponent<UILocalize>().key = "RESULT_FAILURE_DESCRIPTION";
		// These six widgets and vhsWrapper start hidden. The renamed FacebookButton and okButton
		// are the objects listed in Screenshot.hides.
		foreach (Component hidden in new Component[] { result.bestIcon, result.leaderboardButton, result.exitButton, result.survivalLogo, result.survivalOkButton, result.nextButton })
			hidden.gameObject.SetActive(false);
		result.vhsWrapper.SetActive(false);

		Screenshot screenshot = new GameObject("Screenshot").AddComponent<Screenshot>();
		screenshot.hides = new GameObject[] { result.okButton.gameObject, result.facebook.gameObject };

		if (!failure)
			Lionell();
	}

	static void HistoryList()
	{
		UIPanel panel = new GameObject("ScrollView").AddComponent<UIPanel>();
		panel.clipRange = new Vector4(0, -200, 600, 500);
		GameObject g = Make("HistorySetting", panel.gameObject);
		g.AddComponent<UIGrid>();
		// HistorySetting sits on the grid object under the clipping panel. Both item prefabs are
		// assigned after Wired because their field names end in Prefab.
		HistorySetting history = Wired<HistorySetting>(g);
		history.historyItemPrefab = Engine.Prefab("Prefabs/History/HistoryItem");
		history.deadLineItemPrefab = Engine.Prefab("Prefabs/History/DeadLine");
		history.historyNothing.text = "No history";
		ExitButton();
	}

	static void Movies()
	{
		Wired<MovieSetting>(new GameObject("MovieSetting")).movieNothing.text = "No movie";
		ExitButton();
	}

	static void Story()
	{
		// Here the panel and StorySetting are separate roots, unlike HistoryList, where the
		// setting is a child of the panel.
		new GameObject("ScrollView").AddComponent<UIPanel>();
		GameObject g = new GameObject("StorySetting");
		g.AddComponent<UIGrid>();
		Wired<StorySetting>(g);
		ExitButton();
	}

	static void LeaderboardInput()
	{
		// The flag dialog and the input dialog are separate roots, and the flag grid lives under
		// the draggable scroll view.
		GameObject flagDialog = new GameObject("CountryFlagDialog");
		GameObject scroll = Make("CountryFlagScrollView", flagDialog);
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIDraggablePanel>();
		Make("CountryFlagGrid", scroll).AddComponent<UIGrid>();
		Make("CountryFlagCloseButton", flagDialog).AddComponent<CountryFlagCloseButton>();

		GameObject input = Tree("InputDialog", "NameInputLabel", "CountryFlagSprite", "CountryNameLabel");
		Make("CountryFlagSelectButton", input).AddComponent<CountryFlagSelectButton>();
		Make("OkButton", input).AddComponent<LeaderboardInputOkButton>();
		Make("CancelButton", input).AddComponent<LeaderboardInputCancelButton>();

		GameObject loader = new GameObject("FlagLoader");
		loader.AddComponent<CountryFlagLoader>().itemPrefab = Engine.Prefab("Prefabs/Leaderboard/CountryFlagItem");
	}

	static void SurvivalScore()
	{
		new GameObject("BoxBackground");
		GameObject scroll = new GameObject("LeaderboardScrollView");
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<UIDraggablePanel>();
		Make("LeaderboardGrid", scroll).AddComponent<UIGrid>();
		// MyLeaderboardItem is a separate root built from the leaderboard item tree, apart from
		// the grid under the scroll view.
		LeaderboardItem("MyLeaderboardItem");
		new GameObject("LeaderboardLoader").AddComponent<LeaderboardLoader>().itemPrefab = Engine.Prefab("Prefabs/Leaderboard/LeaderboardItem");
		ExitButton();
	}
	#endregion
}

/// <summary>
/// What a movie row's click graph does: keeps the row's name under "selectedMovieObjectName" and
/// asks MovieSetting to open the movie.
/// </summary>
public class MovieContentButton : MonoBehaviour
{
	void OnClick()
	{
		// The row's name goes to PlayerPrefs before the two messages, so MovieSetting's handlers
		// can read the selection under "selectedMovieObjectName". The index is saved before the
		// unlock check is sent.
		PlayerPrefs.SetString("selectedMovieObjectName", name);
		GameObject setting = GameObject.Find("MovieSetting");
		setting.SendMessage("saveSelectedMovieIndex");
		setting.SendMessage("ifSelectedMovieUnlockedThenDispatch");
	}
}

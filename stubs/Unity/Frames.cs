// Stand-in for UnityEngine's frame loop, coroutines, Time, Application and Debug (the engine is
// not here); Engine is the host's handle on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using Phone;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: scenes, prefabs, frames, touches.</summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static int frame;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>All live scene objects, active or not, in creation order.</summary>
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		/// <summary>Resources.Load(path) then gives an asset that Instantiate makes afresh with make().</summary>
		public static void RegisterPrefab(string path, Func<GameObject> make)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			prefabs[path] = new GameObject(name, true) { maker = make };
		}

		public static GameObject Prefab(string path)
		{
			GameObject prefab = FindPrefab(path);
			if (prefab == null) throw new ArgumentException("No prefab registered at " + path);
			return prefab;
		}

		internal static GameObject FindPrefab(string path)
		{
			prefabs.TryGetValue(path, out GameObject prefab);
			return prefab;
		}

		/// <summary>The next frame has the mouse down at that point, the frame after it up.</summary>
		public static void Press(Vector3 screenPos) => Input.pressAt = screenPos;

		/// <summary>One frame.</summary>
		public static void Step()
		{
			frame++;
			Time.BeginFrame();
			Input.BeginFrame();
			UnityPlayer.Deliver();
			AlarmService.Instance.Ring(DateTime.Now);

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started || mb.addedFrame >= frame || !Runs(mb)) continue;
				mb.started = true;
				if (CallMessage(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
			}
			// FixedUpdate runs exactly once per Step whatever fixedDeltaTime is, where Unity runs
			// it zero or more times per frame on a fixed timestep. LateUpdate, OnEnable and
			// OnDisable are never called.
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Runs(mb)) CallMessage(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Runs(mb)) CallMessage(mb, "Update");

			ResumeCoroutines();
			FlushDestroys();
			Application.FinishLoad();
			Input.EndFrame();
		}

		/// <summary>Forgets every object, scene, prefab and the phone's state, to start afresh.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			scenes.Clear();
			prefabs.Clear();
			frame = 0;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Resources.Reset();
			PlayerPrefs.Load();
			SystemInfo.Forget();
			Handheld.VibrateCount = 0;
			UnityPlayer.Reset();
			AlarmService.Reset();
			NativePicker.Reset();
			SoundManager.Played.Clear();
			PlayMakerFSM.SentEvents.Clear();
			Localization.Reset();
		}

		static bool Runs(MonoBehaviour mb) => mb.enabled && !mb.IsDestroyed && mb.gameObject.activeInHierarchy;

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		static void ResumeCoroutines()
		{
			// Coroutines started while resuming join the list; their yieldFrame keeps them waiting.
			for (int i = 0; i < coroutines.Count; i++)
			{
				Coroutine co = coroutines[i];
				if (co.done) continue;
				if (co.owner.IsDestroyed || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (co.yieldFrame >= frame) continue;
				object wait = co.current;
				bool ready = wait is WaitForSeconds ? Time.time >= co.resumeAt
					: wait is WWW www ? www.isDone
					: wait is Coroutine other ? other.done
					: true;
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		/// <summary>Runs a coroutine to its next yield.</summary>
		internal static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e, co.owner.GetType().Name + " coroutine " + (co.methodName ?? co.routine.GetType().Name));
				more = false;
			}
			if (!more)
			{
				co.done = true;
				return;
			}
			co.current = co.routine.Current;
			co.yieldFrame = frame;
			if (co.current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
		}

		internal static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object obj in batch)
				{
					if (obj is GameObject go) DestroyNow(go);
					else if (obj is Component c && !c.IsDestroyed)
					{
						if (c is MonoBehaviour mb) CallMessage(mb, "OnDestroy");
						c.destroyed = true;
						c.gameObject.components.Remove(c);
					}
				}
			}
		}

		internal static void DestroyNow(GameObject go)
		{
			if (go.destroyed) return;
			List<GameObject> doomed = go.SelfAndDescendants();
			foreach (GameObject g in doomed)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb) CallMessage(mb, "OnDestroy");
			foreach (GameObject g in doomed)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
				objects.Remove(g);
			}
			go.transform.parent = null;
		}

		/// <summary>A method by name and parameter count, any access, on the type or its bases.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a parameterless message method such as Start or Update, if the script has one.</summary>
		internal static object CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			return m == null ? null : Run(mb, m, null);
		}

		/// <summary>Invokes a script method; an exception is logged with its stack and the host goes on.</summary>
		internal static object Run(object target, MethodInfo m, object[] args)
		{
			try
			{
				if (args != null)
				{
					ParameterInfo[] ps = m.GetParameters();
					for (int i = 0; i < args.Length; i++) args[i] = ConvertArg(args[i], ps[i].ParameterType);
				}
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e, m.DeclaringType.Name + "." + m.Name);
			}
			catch (Exception e)
			{
				LogException(e, m.DeclaringType.Name + "." + m.Name);
			}
			return null;
		}

		/// <summary>Calls a script's delegate (a callback handed to a package or the phone) guarded like Run.</summary>
		internal static void Guard(Action action, string what)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogException(e, what);
			}
		}

		internal static object ConvertArg(object value, Type type)
		{
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			if (value is IConvertible && (type.IsPrimitive || type == typeof(string)))
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			return value;
		}

		internal static void LogException(Exception e, string where) => Console.Error.WriteLine("Exception in " + where + ": " + e);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal string methodName;
		internal object current;
		internal int yieldFrame;
		internal float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}
	}

	/// <summary>Real clock; time and deltaTime are taken at each frame's start.</summary>
	public static class Time
	{
		/// <summary>
		/// Time here follows the wall clock since the clock was started or last reset, with no time
		/// scale as Unity has. deltaTime is therefore the real time that passed between two Step
		/// calls.
		/// </summary>
		static Stopwatch clock = Stopwatch.StartNew();
		static float levelLoadedAt;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad { get { return Math.Max(0f, time - levelLoadedAt); } }

		static float Now { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void BeginFrame()
		{
			float now = Now;
			deltaTime = now - time;
			time = now;
		}

		internal static void LevelLoaded() => levelLoadedAt = Now;

		internal static void Reset()
		{
			clock = Stopwatch.StartNew();
			time = deltaTime = levelLoadedAt = 0f;
		}
	}

	public enum RuntimePlatform
	{
		Android,
		IPhonePlayer
	}

	public static class Application
	{
		// A 1x1 transparent PNG.
		const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";
		static string dataPath;
		static string pendingLevel;

		/// <summary>Test switch: when set, CaptureScreenshot writes nothing.</summary>
		public static bool CaptureScreenshotFails;

		public static string loadedLevelName { get; private set; } = "";
		/// <summary>
		/// This is always Android, whatever machine runs the stub, unlike Unity, which reports the
		/// real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>The save folder; the host sets it, and PlayerPrefs are (re)loaded from it.</summary>
		public static string persistentDataPath
		{
			get { return dataPath; }
			// Unity's persistentDataPath is read-only. This setter also creates the folder when
			// the value is not empty.
			set
			{
				dataPath = value;
				if (!string.IsNullOrEmpty(value)) Directory.CreateDirectory(value);
				PlayerPrefs.Load();
				SystemInfo.Forget();
			}
		}

		/// <summary>The level loads at the end of the current frame.</summary>
		public static void LoadLevel(string name) => pendingLevel = name;

		/// <summary>
		/// Unity captures the rendered screen at the end of the frame. This stub instead writes the
		/// fixed image at once. A relative filename lands in persistentDataPath, or in the working
		/// directory when that is null.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
			if (CaptureScreenshotFails) return;
			string path = Path.Combine(dataPath ?? Directory.GetCurrentDirectory(), filename);
			File.WriteAllBytes(path, Convert.FromBase64String(BlankPng));
		}

		/// <summary>
		/// This only sets Engine.QuitRequested. Unlike Unity, nothing stops, and the host decides
		/// what happens next.
		/// </summary>
		public static void Quit() => Engine.QuitRequested = true;

		internal static void FinishLoad()
		{
			if (pendingLevel == null) return;
			string name = pendingLevel;
			pendingLevel = null;
			if (!Engine.scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no scene registered under that name");
				return;
			}
			foreach (GameObject go in Engine.objects.ToArray())
				if (!KeptOnLoad(go)) Engine.DestroyNow(go);
			Engine.FlushDestroys();
			loadedLevelName = name;
			Time.LevelLoaded();
			Engine.Guard(build, "scene builder " + name);
		}

		static bool KeptOnLoad(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				if (t.gameObject.keepOnLoad) return true;
			return false;
		}

		internal static void Reset()
		{
			pendingLevel = null;
			loadedLevelName = "";
			CaptureScreenshotFails = false;
		}
	}

	/// <summary>Logs go to stderr; stdout belongs to the host.</summary>
	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message ?? "Null");

		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + (message ?? "Null"));

		public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message ?? "Null"));
	}
}

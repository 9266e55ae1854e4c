// Stand-in for UnityEngine's Android bridge (AndroidJavaClass / AndroidJavaObject) and for the
// phone behind it: Unity's player activity and the game's Java AlarmService plugin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using Phone;

namespace UnityEngine
{
	/// <summary>Reaches a stand-in phone object's members by name, as the Java bridge does.</summary>
	public class AndroidJavaObject
	{
		internal readonly Type type;
		internal readonly object instance;

		internal AndroidJavaObject(Type type, object instance)
		{
			this.type = type;
			this.instance = instance;
		}

		public void Call(string methodName, params object[] args) => Invoke(methodName, args, false);

		public T Call<T>(string methodName, params object[] args) => Result<T>(Invoke(methodName, args, false));

		/// <summary>A static method; on an object, its instance method of that name if no static one.</summary>
		public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args, true);

		public T CallStatic<T>(string methodName, params object[] args) => Result<T>(Invoke(methodName, args, true));

		public T GetStatic<T>(string fieldName)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
			FieldInfo field = type.GetField(fieldName, flags);
			if (field != null) return Result<T>(field.GetValue(null));
			PropertyInfo property = type.GetProperty(fieldName, flags);
			if (property != null) return Result<T>(property.GetValue(null));
			throw new MissingFieldException(type.Name, fieldName);
		}

		object Invoke(string methodName, object[] args, bool isStatic)
		{
			args = args ?? new object[0];
			for (int i = 0; i < args.Length; i++)
				if (args[i] is AndroidJavaObject wrapped) args[i] = wrapped.instance;
			MethodInfo m = Find(methodName, args, BindingFlags.Static);
			if (m == null && (!isStatic || instance != null)) m = Find(methodName, args, BindingFlags.Instance);
			if (m == null) throw new MissingMethodException(type.Name, methodName);
			ParameterInfo[] ps = m.GetParameters();
			object[] converted = new object[args.Length];
			for (int i = 0; i < args.Length; i++) converted[i] = Engine.ConvertArg(args[i], ps[i].ParameterType);
			try
			{
				return m.Invoke(m.IsStatic ? null : instance, converted);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		MethodInfo Find(string methodName, object[] args, BindingFlags kind)
		{
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | kind))
			{
				if (m.Name != methodName || m.GetParameters().Length != args.Length) continue;
				bool fits = true;
				ParameterInfo[] ps = m.GetParameters();
				for (int i = 0; i < args.Length && fits; i++)
					fits = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i])
						|| (args[i] is IConvertible && ps[i].ParameterType.IsPrimitive);
				if (fits) return m;
			}
			return null;
		}

		static T Result<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return value == null ? default(T) : (T)(object)new AndroidJavaObject(value.GetType(), value);
			return (T)Engine.ConvertArg(value, typeof(T));
		}

		public override string ToString() => "AndroidJavaObject(" + type.Name + ")";
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		/// <summary>The stand-in class named after the last part of the Java name.</summary>
		public AndroidJavaClass(string className) : base(Resolve(className), null) { }

		static Type Resolve(string className)
		{
			string shortName = className.Substring(className.LastIndexOf('.') + 1);
			Type type = typeof(AlarmService).Assembly.GetType("Phone." + shortName);
			if (type == null) throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
			return type;
		}
	}
}

namespace Phone
{
	/// <summary>Unity's Android activity: its message queue into the game.</summary>
	public static class UnityPlayer
	{
		public static object currentActivity = new object();
		static readonly List<(string target, string method, string arg)> queue = new List<(string, string, string)>();

		/// <summary>Delivered at the start of the next frame to GameObject.Find(objectName).</summary>
		public static void UnitySendMessage(string objectName, string methodName, string message) => queue.Add((objectName, methodName, message));

		internal static void Deliver()
		{
			var batch = queue.ToArray();
			queue.Clear();
			foreach (var (target, method, arg) in batch)
			{
				UnityEngine.GameObject go = UnityEngine.GameObject.Find(target);
				if (go == null) UnityEngine.Debug.LogWarning("UnitySendMessage: object " + target + " not found for " + method);
				else go.SendMessage(method, arg);
			}
		}

		internal static void Reset() => queue.Clear();
	}

	/// <summary>One booked alarm: its key, local time "yyyy-MM-dd HH:mm:ss" and repeat-day flag.</summary>
	public sealed record BookedAlarm(string Key, string Time, int RepeatFlag);

	/// <summary>An open native dialog.</summary>
	public sealed record PhoneDialog(string Title, string Message, string[] Buttons);

	/// <summary>
	/// The game's Java plugin and the device behind it: alarms, dialogs, volume, store, share.
	/// The booked alarms outlive the app, kept in PhoneAlarms.json in the app's data folder.
	/// </summary>
	public class AlarmService
	{
		const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
		static AlarmService instance;

		List<BookedAlarm> alarms = new List<BookedAlarm>();
		int nextKey = 1;
		readonly string file;
		bool paid;
		Action<int> answer;
		object context;
		string dataPath;

		public static AlarmService Instance { get { return instance ?? (instance = new AlarmService()); } }

		public static AlarmService getInstance() => Instance;

		sealed record Booked(List<BookedAlarm> Alarms, int NextKey);

		public AlarmService()
		{
			if (string.IsNullOrEmpty(UnityEngine.Application.persistentDataPath)) return;
			file = Path.Combine(UnityEngine.Application.persistentDataPath, "PhoneAlarms.json");
			if (!File.Exists(file)) return;
			Booked booked = JsonSerializer.Deserialize<Booked>(File.ReadAllText(file));
			alarms = booked.Alarms;
			nextKey = booked.NextKey;
		}

		void Keep()
		{
			if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(new Booked(alarms, nextKey)));
		}

		/// <summary>Booked alarms in key order.</summary>
		public IReadOnlyList<BookedAlarm> Alarms { get { return alarms.ToArray(); } }

		/// <summary>The dialog waiting for an answer, or null.</summary>
		public PhoneDialog OpenDialog { get; private set; }

		/// <summary>The last URL playYoutube was asked to play.</summary>
		public string LastUrl { get; private set; }

		/// <summary>The phone's media volume level, 0 to 15.</summary>
		public int Volume { get; private set; } = 7;


		/// <summary>Only a test's own call marks the store purchase paid.</summary>
		public void MarkPaidForTest() => paid = true;

		/// <summary>Presses button index of the open dialog, closing it.</summary>
		public void AnswerDialog(int index)
		{
			if (OpenDialog == null) throw new InvalidOperationException("No dialog is open");
			if (index < 0 || index >= OpenDialog.Buttons.Length) throw new ArgumentOutOfRangeException(nameof(index));
			Action<int> act = answer;
			OpenDialog = null;
			answer = null;
			act(index);
		}

		public void setContext(object context) => this.context = context;

		public string registerAlarm(string time, int repeatDayFlag)
		{
			DateTime.ParseExact(time, TimeFormat, CultureInfo.InvariantCulture);
			BookedAlarm alarm = new BookedAlarm((nextKey++).ToString(CultureInfo.InvariantCulture), time, repeatDayFlag);
			alarms.Add(alarm);
			Keep();
			return alarm.Key;
		}

		public void unregisterAlarm(string key)
		{
			if (alarms.RemoveAll(a => a.Key == key) > 0) Keep();
		}

		public void instantAlarm(int seconds) => registerAlarm(DateTime.Now.AddSeconds(seconds).ToString(TimeFormat, CultureInfo.InvariantCulture), 0);

		/// <summary>The native choice after a ring; its first button starts the game.</summary>
		public void gameOrSnooze()
		{
			Open("Alarm", "", new[] { "Game", "Snooze" }, i =>
			{
				if (i == 0) UnityPlayer.UnitySendMessage("AndroidManager", "startGame", "");
			});
		}

		public void gameStarted() { }

		public int getClientVolumeAndSetVolume(float alarmVolume)
		{
			int old = Volume;
			setVolume((int)Math.Round(alarmVolume * 15));
			return old;
		}

		public void setVolume(int level) => Volume = Math.Clamp(level, 0, 15);

		public void showNativaAlertDialogTwoButton(string title, string message, string firstButton, string secondButton, string gameObjectName) => Open(title, message, new[] { firstButton, secondButton }, i => ReplyButton(gameObjectName, i));

		public void showNativaAlertDialogOneButton(string title, string message, string button, string gameObjectName) => Open(title, message, new[] { button }, i => ReplyButton(gameObjectName, i));

		public void persistentDataPath(string path) => dataPath = path;

		/// <summary>Answers "1" when screenshot.png exists in the kept (or the app's) data folder.</summary>
		public void makeFacebookSession(string gameObjectName, string message)
		{
			string dir = dataPath ?? UnityEngine.Application.persistentDataPath ?? "";
			bool shared = File.Exists(Path.Combine(dir, "screenshot.png"));
			UnityPlayer.UnitySendMessage(gameObjectName, "facebookShareCallback", shared ? "1" : "0");
		}

		public void purchaseSurvivalMode() => UnityPlayer.UnitySendMessage("GM", "purchaseSurvivalModeCallback", paid ? "1" : "0");

		public void playYoutube(string url) => LastUrl = url;

		void Open(string title, string message, string[] buttons, Action<int> onAnswer)
		{
			OpenDialog = new PhoneDialog(title, message, buttons);
			answer = onAnswer;
		}

		static void ReplyButton(string gameObjectName, int index) => UnityPlayer.UnitySendMessage(gameObjectName, "alertDialogButtonClicked", index.ToString(CultureInfo.InvariantCulture));

		/// <summary>
		/// Every alarm whose time has come rings; a repeating one is booked again for its next
		/// day in the flag (bit i = weekday i from Sunday), a one-shot one is dropped.
		/// </summary>
		internal void Ring(DateTime now)
		{
			bool rung = false;
			foreach (BookedAlarm alarm in alarms.ToArray())
			{
				DateTime due = DateTime.ParseExact(alarm.Time, TimeFormat, CultureInfo.InvariantCulture);
				if (due > now) continue;
				rung = true;
				UnityPlayer.UnitySendMessage("AndroidManager", "gameOrSnooze", alarm.Key);
				int index = alarms.IndexOf(alarm);
				if ((alarm.RepeatFlag & 0x7F) == 0)
				{
					alarms.RemoveAt(index);
					continue;
				}
				DateTime next = due.AddDays(1);
				while (next <= now || (alarm.RepeatFlag & (1 << (int)next.DayOfWeek)) == 0) next = next.AddDays(1);
				alarms[index] = alarm with { Time = next.ToString(TimeFormat, CultureInfo.InvariantCulture) };
			}
			if (rung) Keep();
		}

		internal static void Reset() => instance = null;
	}
}

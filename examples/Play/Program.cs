using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Phone;

/// <summary>
/// The example host: does the engine's part (scenes, frames) and passes a user's actions in, one a
/// line from standard input. The first argument is the save folder (persistentDataPath).
/// </summary>
public static class Host
{
	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Console.Write(Do(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
	}

	/// <summary>
	/// Creates the first scene (GM's object) and runs frames until Main is open.
	/// </summary>
	public static void Start(string saveFolder)
	{
		Engine.Reset();
		Directory.CreateDirectory(saveFolder);
		Application.persistentDataPath = saveFolder;
		Scenes.Register();
		Scenes.FirstScene();
		Frames(0.2);
	}

	/// <summary>
	/// Runs frames on the real clock for the given seconds (at least a few frames).
	/// </summary>
	public static void Frames(double seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		for (int i = 0; (i < 5 || DateTime.Now < end) && !Engine.QuitRequested; i++)
		{
			Engine.Step();
			System.Threading.Thread.Sleep(10);
		}
	}

	/// <summary>
	/// One user action; returns what it prints.
	/// </summary>
	public static string Do(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";

		switch (words[0])
		{
			case "show":
				return Show();
			case "send":
				GameObject target = Find(words[1]);
				if (words.Length > 3)
					target.SendMessage(words[2], words[3]);
				else
					target.SendMessage(words[2]);
				break;
			case "load":
				GM.Instance.loadScene(words[1]);
				break;
			case "fsm":
				Find(words[1]).GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt(words[2]).Value = int.Parse(words[3]);
				break;
			case "tap":
				Engine.Press(Camera.main.WorldToScreenPoint(Find(words[1]).transform.position));
				break;
			case "wait":
				Frames(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
				return "";
			case "dialog":
				AlarmService.Instance.AnswerDialog(int.Parse(words[1]));
				break;
			case "type":
				// as the input field does while the player types: TEXT is the rest of the line
				string[] typed = line.Trim().Split(new[] { ' ' }, 3);
				Find(words[1]).GetComponent<UILabel>().text = typed.Length > 2 ? typed[2] : "";
				break;
			case "pick":
				string[] time = words[1].Split(':');
				NativePicker.Instance.Answer(int.Parse(time[0]), int.Parse(time[1]));
				break;
			default:
				return "unknown action: " + line + "\n";
		}
		Frames(0.1);
		return "";
	}

	/// <summary>
	/// An active object by name or by its path from the root.
	/// </summary>
	static GameObject Find(string nameOrPath)
	{
		GameObject found = Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && (g.name == nameOrPath || PathOf(g) == nameOrPath));
		if (found == null)
			throw new ArgumentException("no active object " + nameOrPath);
		return found;
	}

	static string PathOf(GameObject g)
	{
		string path = g.name;
		for (Transform t = g.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}

	/// <summary>
	/// The scene, its active labels and sprites, the phone's state and the FSM events sent since the
	/// last show.
	/// </summary>
	public static string Show()
	{
		StringBuilder s = new StringBuilder();
		s.AppendLine("scene " + Application.loadedLevelName);
		foreach (GameObject g in Engine.Objects.Where(g => g.activeInHierarchy).ToList())
		{
			UILabel label = g.GetComponent<UILabel>();
			UISprite sprite = g.GetComponent<UISprite>();
			tk2dSprite tk2dSprite = g.GetComponent<tk2dSprite>();
			if (label != null)
				s.AppendLine(string.Format("{0} = \"{1}\"", PathOf(g), label.text));
			if (sprite != null)
				s.AppendLine(string.Format("{0} = [{1}]", PathOf(g), sprite.spriteName));
			if (tk2dSprite != null)
				s.AppendLine(string.Format("{0} = [{1}]", PathOf(g), tk2dSprite.CurrentSpriteName));
		}

		AlarmService phone = AlarmService.Instance;
		foreach (BookedAlarm alarm in phone.Alarms)
			s.AppendLine(string.Format("phone alarm {0} {1} {2}", alarm.Key, alarm.Time, alarm.RepeatFlag));
		if (phone.OpenDialog != null)
			s.AppendLine(string.Format("phone dialog {0} | {1} | {2}", phone.OpenDialog.Title, phone.OpenDialog.Message, string.Join(", ", phone.OpenDialog.Buttons)));
		if (phone.LastUrl != null)
			s.AppendLine("phone url " + phone.LastUrl);
		foreach ((string objectName, string eventName) sent in PlayMakerFSM.SentEvents)
			s.AppendLine(string.Format("event {0} {1}", sent.objectName, sent.eventName));
		PlayMakerFSM.SentEvents.Clear();
		return s.ToString();
	}
}

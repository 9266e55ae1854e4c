// Stand-in for the PlayMaker package (PlayMakerFSM and its named variables) and its NGUI event
// bridge (the package is not here); no graph runs, events are only recorded.
using System.Collections.Generic;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	/// <summary>Every event sent, as (object name, event name), oldest first; the host prints and clears it.</summary>
	public static readonly List<(string objectName, string eventName)> SentEvents = new List<(string, string)>();

	public FsmVariables FsmVariables { get; } = new FsmVariables();

	public void SendEvent(string eventName) => SentEvents.Add((name, eventName));
}

/// <summary>Named variables, each made on its first get.</summary>
public class FsmVariables
{
	readonly Dictionary<string, object> variables = new Dictionary<string, object>();

	T Get<T>(string name) where T : new()
	{
		if (!(variables.TryGetValue(name, out object v) && v is T found))
		{
			found = new T();
			variables[name] = found;
		}
		return found;
	}

	public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
	public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
	public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
	public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
	public FsmVector3 GetFsmVector3(string name) { return Get<FsmVector3>(name); }
	public FsmObject GetFsmObject(string name) { return Get<FsmObject>(name); }
}

public class FsmInt { public int Value; }
public class FsmBool { public bool Value; }
public class FsmString { public string Value; }
public class FsmGameObject { public GameObject Value; }
public class FsmVector3 { public Vector3 Value; }
public class FsmObject { public UnityEngine.Object Value; }

public enum NGuiPlayMakerEventsEnum
{
	OnClickEvent
}

public static class NGuiPlayMakerEvents
{
	/// <summary>The FSM event name for an NGUI event: OnClickEvent gives "OnClick".</summary>
	public static string GetFsmEventEnumValue(NGuiPlayMakerEventsEnum value)
	{
		string name = value.ToString();
		return name.EndsWith("Event") ? name.Substring(0, name.Length - "Event".Length) : name;
	}
}

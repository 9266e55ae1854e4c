// Stand-in for the NativePicker package: the phone's native time picker, answered by the host
// (the package is not here).
using System;
using UnityEngine;

public class NativePicker
{
	static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
	static NativePicker current;
	Action<long> callback;

	public static NativePicker Instance { get { return current ?? (current = new NativePicker()); } }

	/// <summary>The time the open picker was shown with.</summary>
	public DateTime OpenTime { get; private set; }

	public void ShowTimePicker(Rect screenRect, DateTime time, Action<long> onPicked)
	{
		OpenTime = time;
		callback = onPicked;
	}

	/// <summary>Milliseconds since 1970-01-01 of a wall-clock time, back to that time.</summary>
	public static DateTime ConvertToDateTime(long time) => Epoch.AddMilliseconds(time);

	/// <summary>Picks today's date at hour:minute, then closes the picker.</summary>
	public void Answer(int hour, int minute)
	{
		if (callback == null) throw new InvalidOperationException("No picker is open");
		Action<long> onPicked = callback;
		callback = null;
		DateTime picked = DateTime.Today.AddHours(hour).AddMinutes(minute);
		long ms = (long)(picked - Epoch).TotalMilliseconds;
		Engine.Guard(() => onPicked(ms), "time picker callback");
	}

	internal static void Reset() => current = null;
}

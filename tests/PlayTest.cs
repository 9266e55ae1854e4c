using System;
using System.IO;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example host on a fresh save folder; a test drives it with the host's actions, as a
/// user would, and reads what `show` prints.
/// </summary>
public abstract class PlayTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));

	protected PlayTest()
	{
		Host.Start(folder);
	}

	/// <summary>
	/// Runs the actions in order and returns what they printed.
	/// </summary>
	protected string Do(params string[] actions)
	{
		string output = "";
		foreach (string action in actions)
			output += Host.Do(action);
		return output;
	}

	/// <summary>
	/// Each line is a whole line of what `show` printed.
	/// </summary>
	protected static void Shows(string shown, params string[] lines)
	{
		foreach (string line in lines)
			Assert.Contains(line + "\n", shown);
	}

	/// <summary>
	/// The program started again on the same save folder.
	/// </summary>
	protected void Restart()
	{
		Host.Start(folder);
	}

	/// <summary>
	/// A new alarm saved through the AlarmSetting scene, back in Main.
	/// </summary>
	protected void AddAlarm(params string[] settingActions)
	{
		Do("send MainSetting goToAlarmSetting", "send AlarmSetting initLabels");
		Do(settingActions);
		Do("send AlarmSetting saveAlarmValuesAndSetAlarm", "send AlarmSetting saveStageSaveData", "send AlarmSetting goToMain");
	}

	public void Dispose()
	{
		try { Directory.Delete(folder, true); } catch (IOException) { }
	}
}

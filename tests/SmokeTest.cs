using Xunit;

public class MainSceneTest : PlayTest
{
	[Fact]
	public void NewAlarmIsListedAndKeptAfterRestart()
	{
		AddAlarm("send AlarmSetting increaseHour");
		Restart();
		string shown = Do("show");
		Assert.Contains("scene Main", shown);
		Assert.Contains("0_AlarmItem(Clone)/hour = \"08\"", shown);
	}
}

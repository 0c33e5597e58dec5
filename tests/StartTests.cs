/*
 * Checks the start-up output and home screen buttons, the three coin packs, and that Escape on the
 * home screen asks to quit.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsBannerStoreAndHomeScreen()
	{
		string printed = Play.Printed(Play.Start);
		Assert.Contains("BANNER banner", printed);
		Assert.Equal(ScreenList.HOME, Play.Gui.CurrentScreen);
		foreach (string button in new[] { "HumanVsCpuButton_Retina", "HumanVsHumanButton_Retina", "StoreButton_Retina",
			"PlayOnlineButton_Retina", "SettingButton_Retina", "HelpButton_Retina" })
			Assert.NotNull(Play.Find(button));
		Assert.Equal(3, com.soomla.unity.example.ExampleLocalStoreInfo.VirtualCurrencyPacks.Count);
	}

	[Fact]
	public void EscapeOnHomeScreenQuits()
	{
		Play.Start();
		// Escape is read during a frame, so a step must follow before the quit request is checked.
		Engine.KeyDown(KeyCode.Escape);
		Engine.Step();
		Assert.True(Engine.QuitRequested);
	}
}

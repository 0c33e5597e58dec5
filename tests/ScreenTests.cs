/*
 * Drives the game's screens through scripted clicks, key presses and frame steps. Each test calls
 * Play.Start first and then checks the current screen, drawn labels, coins, saved values or
 * printed output. Engine.Click takes screen coordinates and often needs Engine.Step before its
 * effect shows, while Play.Click targets a named element.
 */
using System;
using UnityEngine;
using Xunit;

public class ScreenTests
{
	/// <summary>
	/// Opens the purchase screen for locked pen 3 from the home screen. It clicks pen 3 by position
	/// and steps two frames so the screen change is in place. Play.Start must already have run.
	/// </summary>
	static void OpenPurchaseOfPen3()
	{
		Play.Click("HumanVsCpuButton_Retina");
		Engine.Click(98, 369);   // the locked pen 3
		Engine.Step(2);
		Assert.Equal(ScreenList.PEN_PURCHASE, Play.Gui.CurrentScreen);
	}

	[Fact]
	public void ALockedPenIsBoughtWithCoinsAndStaysUnlocked()
	{
		Play.Start();
		// 6000 coins against the shown price of 5000 should leave exactly 1000 after the purchase.
		Play.Levels.CurrentCoin = 6000;
		OpenPurchaseOfPen3();
		Assert.NotNull(Play.Find("PriceText", "5000"));
		Play.Click("PurchaseButton");
		Assert.Equal(1000, Play.Levels.CurrentCoin);
		Assert.Equal(ScreenList.HC_PENSELECTION, Play.Gui.CurrentScreen);
		Assert.NotNull(Play.Find("FbSharePenUnlocked"));
		Assert.Contains("Application.OpenURL: https://www.facebook.com/dialog/feed", Play.Printed(() => Play.Click("FbShareButton")));
		Assert.False(Play.Gui.fbDialogForPenUnlock);
		Assert.False(Play.Levels.GetPenById(3).IsLocked);
		// After the restart, pen 3 should still be unlocked and pen 4 still locked, so only the
		// bought pen was saved as unlocked.
		Play.Restart();
		Play.Click("HumanVsCpuButton_Retina");
		Assert.False(Play.Levels.GetPenById(3).IsLocked);
		Assert.True(Play.Levels.GetPenById(4).IsLocked);
	}

	[Fact]
	public void ArrowsStepThroughLockedPensAndTooFewCoinsBuysNothing()
	{
		Play.Start();
		OpenPurchaseOfPen3();
		// From pen 3, right gives 4, and two lefts give 4, then 3, then 10, so stepping left past
		// pen 3 wraps to pen 10.
		Play.Click("ArrowRight");
		Assert.Equal(4, Play.Gui.PenInCart.Id);
		Play.Click("ArrowLeft");
		Play.Click("ArrowLeft");
		Assert.Equal(10, Play.Gui.PenInCart.Id);
		// No coins were set here, so the price cannot be paid. The step lets the warning label
		// draw, and the purchased pens value stays "0".
		Play.Click("PurchaseButton");
		Engine.Step();
		Assert.NotNull(Play.Find("label", "You don't have enough coins!"));
		Assert.Equal(ScreenList.PEN_PURCHASE, Play.Gui.CurrentScreen);
		Assert.Equal("0", Play.Levels.PurchagedPens);
		Play.Click("Back_Button");
		Assert.Equal(ScreenList.HC_PENSELECTION, Play.Gui.CurrentScreen);
	}

	[Fact]
	public void CoinStoreListsPacksAndBuyingLeavesTheCoins()
	{
		Play.Start();
		Play.Click("StoreButton_Retina");
		Assert.Equal(ScreenList.COIN_PURCHASE, Play.Gui.CurrentScreen);
		Engine.Step();
		// Three drawn price labels are expected, one for each coin pack.
		Assert.Equal(3, Engine.Drawn.FindAll(d => d.Style == "priceBg" && d.Text.Contains(" Coins = ")).Count);
		// Clicking a pack only reports that it was not paid, and the coin balance stays at 0.
		Assert.Contains("was not paid", Play.Printed(() => Play.Click("priceBg")));
		Assert.Equal(0, Play.Levels.CurrentCoin);
		Play.Click("MenuButton_Retina");
		Assert.Equal(ScreenList.HOME, Play.Gui.CurrentScreen);
	}

	[Fact]
	public void ExampleComponentOpensTheExampleStoreWindow()
	{
		Play.Start();
		new GameObject("Example").AddComponent(typeof(Example));
		Engine.Step(2);
		Assert.NotNull(GameObject.Find("ExampleWindow"));
		Assert.Equal(3, Engine.Drawn.FindAll(d => d.Style == "button" && d.Text.Contains(" Coins = ")).Count);
		Assert.Contains("was not paid", Play.Printed(() => Play.Click("button")));
	}

	[Fact]
	public void SettingsSwitchSoundAndMusicAndHelpOpensAndCloses()
	{
		Play.Start();
		Play.Click("SettingButton_Retina");
		// Each click toggles its setting. The first pair mutes both, and the second pair restores
		// listener volume 1 and music volume 0.5.
		Engine.Click(575, 365);   // sound
		Engine.Click(575, 438);   // music
		Engine.Step(3);
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal(0, GameObject.Find("GameBackgroundMusic").audio.volume);
		Engine.Click(575, 365);
		Engine.Click(575, 438);
		Engine.Step(3);
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal(0.5f, GameObject.Find("GameBackgroundMusic").audio.volume);
		Play.Click("SettingCloseBtn_Retina");
		Play.Click("HelpButton_Retina");
		Assert.Equal(ScreenList.HELP, Play.Gui.CurrentScreen);
		Play.Click("HelpCloseBtn_Retina");
		Assert.Equal(ScreenList.HOME, Play.Gui.CurrentScreen);
	}

	[Fact]
	public void TheFiftyFirstMatchOfADayShowsTheLimitAndItsStoreButton()
	{
		Play.Start();
		string today = DateTime.Now.ToShortDateString();
		// The daily match count is keyed by today's short date string. Seeding 49 means one match
		// reaches 50, the next Play shows the limit notice, and opening the store leaves the count
		// at 50.
		PlayerPrefs.SetInt(today, 49);
		Play.StartComputerMatch();
		Assert.Equal(50, PlayerPrefs.GetInt(today));
		Play.Click("GameStop");
		Play.Click("HumanVsCpuButton_Retina");
		Play.Click("PlayButton_Retina");
		Assert.Equal(ScreenList.HC_PENSELECTION, Play.Gui.CurrentScreen);
		Assert.NotNull(Play.Find("MatchLimitExceed"));
		Play.Click("StoreButtonForRoundLimit");
		Assert.Equal(ScreenList.COIN_PURCHASE, Play.Gui.CurrentScreen);
		Assert.Equal(50, PlayerPrefs.GetInt(today));
	}

	[Fact]
	public void PeoplePickAndDropPensAndPlayNeedsTwo()
	{
		Play.Start();
		Play.Click("HumanVsHumanButton_Retina");
		Engine.Click(83, 477);   // Player 1 picks pen 1
		// The second pick replaces the first instead of adding a pen, so player 0 ends with pen 2.
		Engine.Click(191, 477);  // and then pen 2
		Engine.Step(3);
		Assert.Equal(2, Play.Gui.HumanVsHumanPlayers.Find(p => p.Id == 0).PenId);
		// With only one player choosing, Play stays on the pen selection screen.
		Play.Click("PlayButton_Retina");
		Assert.Equal(ScreenList.HH_PENSELECTION, Play.Gui.CurrentScreen);
		// Clicking the held pen again drops it, and the player with no pen is removed from the
		// list.
		Engine.Click(191, 477);  // dropped again
		Engine.Step(3);
		Assert.Empty(Play.Gui.HumanVsHumanPlayers);
	}

	[Fact]
	public void ATouchDragScrollsTheLevelList()
	{
		Play.Start();
		Play.Click("HumanVsCpuButton_Retina");
		float before = Play.Find("LevelUnlocked", "1").Rect.y;
		// A 100-pixel upward drag should move the list by 300 pixels.
		Play.Drag(870, 600, 870, 500);
		Assert.Equal(before - 300, Play.Find("LevelUnlocked", "1").Rect.y);
	}
}

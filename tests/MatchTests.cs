/*
 * Plays computer and two-or-three-person matches through Play's frame stepping and simulated
 * clicks and drags, then checks the game model, the coin count, level unlocking and what the GUI
 * drew. Each test calls Play.Start, so it begins from an empty data folder with default coins and
 * levels. Results on the message board are read only after one extra Engine.Step, because the
 * frame that changes the screen is not yet the one that draws it.
 */
using UnityEngine;
using Xunit;

public class MatchTests
{
	// A full swipe to the right from your spawn point pushes the computer's pen off the table.
	static void WinRound()
	{
		// Play.Until gives the round at most 30 game seconds, 1500 frames, to end on the message
		// board.
		Play.Drag(200, 400, 900, 400);
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.MESSAGE_BOARD);
	}

	[Fact]
	public void WinningARoundPaysCoinsWithTimeBonusAndNextRoundPlaysOn()
	{
		Play.Start();
		Play.StartComputerMatch();
		WinRound();
		// One more frame so the message board has drawn its texts before Play.Find looks them up.
		Engine.Step();
		Assert.Equal(PlayerTypes.CPU, Play.Model.FailedPlayers[0].PlayerType);
		Assert.NotNull(Play.Find("YouWinText", "You have completed FIRST round"));
		// One entry per round: 1 for a won round, 0 for a lost one, -1 for one not yet played.
		Assert.Equal(new[] { 1, -1, -1 }, Play.Model.InningsSequence);
		// 500 is level 1's WinCoin and 300 its TweentySecBonus, as LevelManagerTests reads them,
		// so a fresh purse of 0 becomes 800.
		Assert.Equal(500 + 300, Play.Levels.CurrentCoin);
		Play.Click("NextRound");
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.GAME_SCREEN);
		Assert.Empty(Play.Model.FailedPlayers);
		// Starting the next round clears the failed list but leaves the coins as they were.
		Assert.Equal(800, Play.Levels.CurrentCoin);
	}

	[Fact]
	public void ThreeWinsCompleteTheLevelAndUnlockTheNext()
	{
		Play.Start();
		Play.StartComputerMatch();
		for (int round = 0; round < 3; round++)
		{
			if (round > 0)
			{
				Play.Click("NextRound");
				Play.Until(() => Play.Gui.CurrentScreen == ScreenList.GAME_SCREEN);
			}
			WinRound();
		}
		Engine.Step();
		Assert.NotNull(Play.Find("YouWinText", "You have completed the level"));
		// Each of the three rounds pays 800, so 2400 in all.
		Assert.Equal(3 * (500 + 300), Play.Levels.CurrentCoin);
		Assert.Equal(2, Play.Levels.HighestLevel);
		Play.Click("NextLevel");
		// Clicking NextLevel gives the computer the customized pen of level 2 before the game
		// screen appears.
		Assert.Equal(2, Play.Model.Players.Find(p => p.PlayerType == PlayerTypes.CPU).PlayerPen.LevelId);
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.GAME_SCREEN);
		// Back on the level list, level 2 must now be drawn as unlocked and no longer with the
		// locked style.
		Play.Click("GameStop");
		Play.Click("HumanVsCpuButton_Retina");
		Assert.NotNull(Play.Find("LevelUnlocked", "2"));
		Assert.Null(Play.Find("LockedLevel_Retina", "2"));
	}

	[Fact]
	public void SlidingOffYourselfLosesAndRetryStartsTheInningsAgain()
	{
		Play.Start();
		Play.StartComputerMatch();
		// A swipe from right to left pushes your own pen off the table, which loses the round.
		Play.Drag(600, 400, 100, 400);
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.MESSAGE_BOARD);
		Engine.Step();
		Assert.NotNull(Play.Find("YouWinText", "YOU LOST THE GAME"));
		Assert.Equal(new[] { 0, -1, -1 }, Play.Model.InningsSequence);
		Assert.Equal(0, Play.Levels.CurrentCoin);
		Play.Click("RetryButton");
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.GAME_SCREEN);
		// Retry resets every round of the level to -1, not only the lost one.
		Assert.Equal(new[] { -1, -1, -1 }, Play.Model.InningsSequence);
	}

	[Fact]
	public void ComputerAimsAtYourPenASecondIntoItsTurn()
	{
		Play.Start();
		Play.StartComputerMatch();
		// A short swipe upward moves your pen off the line between the spawn points.
		Play.Drag(500, 400, 500, 250);
		Play.Until(() => Play.Model.CurrentPlayer.PlayerType == PlayerTypes.CPU);
		Vector3 you = Play.PenAt(0), cpu = Play.PenAt(1);
		// 0.9 s is 45 frames; the computer's pen must still stand, then start moving within the
		// next 10 frames.
		Play.Wait(0.9f);
		Assert.Equal(Vector3.zero, GameObject.Find("1").rigidbody.velocity);
		Play.Until(() => GameObject.Find("1").rigidbody.velocity.magnitude > 0, 0.2f);
		Vector3 shot = GameObject.Find("1").rigidbody.velocity, aim = you - cpu;
		// Cosine of the angle between shot and aim in the x-y plane; above 0.999 means within
		// about 2.6 degrees of your pen.
		Assert.True((shot.x * aim.x + shot.y * aim.y) / (shot.magnitude * aim.magnitude) > 0.999f);
		// The computer's shot hit your pen, so after the turn returns it no longer lies where it
		// stood.
		Play.Until(() => Play.Model.CurrentPlayer.PlayerType == PlayerTypes.LOCALPLAYER, 20);
		Assert.NotEqual(you, Play.PenAt(0));
	}

	[Fact]
	public void CameraCentresOnThePensInPlayWhereverTheyLie()
	{
		Play.Start();
		Play.StartComputerMatch();
		// The pens in play meet halfway at (-5, -5), which one frame later must be the camera's x
		// and y.
		GameObject.Find("0").transform.position = new Vector3(-8, -4, 0);
		GameObject.Find("1").transform.position = new Vector3(-2, -6, 0);
		Engine.Step();
		Vector3 camera = GameObject.Find("Main Camera").transform.position;
		Assert.Equal(-5, camera.x, 3);
		Assert.Equal(-5, camera.y, 3);
	}

	[Fact]
	public void ATapOrClickOnTheTableShootsNothing()
	{
		Play.Start();
		Play.StartComputerMatch();
		// A 5-pixel drag and a plain click must leave the turn open, no movement being watched and
		// your pen at its spawn point.
		Play.Drag(500, 400, 505, 402);
		Engine.Click(500, 400);
		Engine.Step(3);
		Assert.True(Play.Model.UserCanGiveForce);
		Assert.False(UpdateFrame.MonitorPenMovement);
		Assert.Equal(new Vector3(-5, 0, 0), Play.PenAt(0));
	}

	[Fact]
	public void TurnTextFadesInAndIsClearedWhenTheFadeEnds()
	{
		Play.Start();
		Play.Click("HumanVsCpuButton_Retina");
		Play.Click("PlayButton_Retina");
		GUIText text = GameObject.Find("PlayerTurnText").guiText;
		// Within 2 s the text appears; 10 frames later it is part way through its fade, and 1.6 s
		// after that it is empty.
		Play.Until(() => text.text == "Your turn", 2);
		Engine.Step(10);
		Assert.InRange(text.color.a, 0.01f, 0.99f);
		Play.Wait(1.6f);
		Assert.Equal(string.Empty, text.text);
	}

	[Fact]
	public void PeopleTakeTurnsPastFailedPlayersAndTheBoardNamesTheWinner()
	{
		Play.Start();
		Play.Click("HumanVsHumanButton_Retina");
		// Three clicks 250 pixels apart on one row, which must leave three players, as checked
		// below.
		for (int column = 0; column < 3; column++) Engine.Click(83 + column * 250, 477);
		Engine.Step(8);
		Play.Click("PlayButton_Retina");
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.GAME_SCREEN);
		Assert.Equal(3, Play.Model.Players.Count);
		// The turn starts at number 1 and moves on before the first shot, so Player 3 begins.
		Play.Drag(600, 400, 100, 400);   // Player 3 slides off
		Play.Until(() => Play.Model.CurrentPlayerNumber == 0);
		Assert.Single(Play.Model.FailedPlayers);
		Play.Drag(500, 400, 500, 300);   // Player 1, a short shot
		Play.Until(() => Play.Model.CurrentPlayerNumber == 1);
		Play.Drag(500, 400, 500, 300);   // Player 2, a short shot
		Play.Until(() => Play.Model.UserCanGiveForce);
		Assert.Equal(0, Play.Model.CurrentPlayerNumber);
		Play.Drag(600, 400, 100, 400);   // Player 1 slides off
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.MESSAGE_BOARD);
		Engine.Step();
		Assert.NotNull(Play.Find("PlayerNameBar", "Player 2 (Winner)"));
		Assert.NotNull(Play.Find("PlayerNameBar", "Player 1"));
		Assert.NotNull(Play.Find("PlayerNameBar", "Player 3"));
		// One stay-time entry per player, three in all.
		Assert.Equal(3, Engine.Drawn.FindAll(d => d.Style == "PlayerStayTime").Count);
		Play.Click("RetryButton");
		Play.Until(() => Play.Gui.CurrentScreen == ScreenList.GAME_SCREEN);
		// Retry keeps the same three players.
		Assert.Equal(3, Play.Model.Players.Count);
	}
}

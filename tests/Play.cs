using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The one helper of the tests: builds the scene as the start program does, and clicks.</summary>
public static class Play
{
	/// <summary>A fresh start of the program with its own empty data folder.</summary>
	public static void Start()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Restart();
	}

	/// <summary>The program started again over the same data folder.</summary>
	public static void Restart()
	{
		Engine.Reset();
		UnityPlayer.Scene.Build();
		Engine.Step(2);
	}

	public static GUIScript Gui { get { return (GUIScript)Object.FindObjectOfType(typeof(GUIScript)); } }
	public static GameModel Model { get { return GameModel.getInstance(); } }
	public static LevelManager Levels { get { return LevelManager.getInstance(); } }

	public static Drawn Find(string style, string text = null)
	{
		return Engine.Drawn.FirstOrDefault(d => d.Style == style && (text == null || d.Text == text));
	}

	/// <summary>Clicks the middle of the first thing drawn with that style (and text).</summary>
	public static void Click(string style, string text = null)
	{
		Engine.Step();
		Drawn d = Find(style, text);
		Assert.True(d != null, "nothing drawn with style " + style + " on " + Gui.CurrentScreen);
		Engine.Click(d.Rect.x + d.Rect.width / 2, d.Rect.y + d.Rect.height / 2);
		Engine.Step(3);
	}

	public static void Drag(float x1, float y1, float x2, float y2)
	{
		Engine.Drag(x1, y1, x2, y2);
		Engine.Step(8);
	}

	public static void Wait(float seconds) { Engine.Step((int)(seconds / Time.fixedDeltaTime)); }

	/// <summary>Runs frames until the condition holds, at most the given game seconds.</summary>
	public static void Until(Func<bool> condition, float seconds = 30)
	{
		for (int i = 0; i < seconds / Time.fixedDeltaTime && !condition(); i++) Engine.Step();
		Assert.True(condition(), "still on " + Gui.CurrentScreen + (Engine.Errors.Count > 0 ? ", after " + Engine.Errors[0] : ""));
	}

	/// <summary>From the home screen: the computer match at the selected pen and level, up to its first turn.</summary>
	public static void StartComputerMatch()
	{
		Click("HumanVsCpuButton_Retina");
		Click("PlayButton_Retina");
		Until(() => Gui.CurrentScreen == ScreenList.GAME_SCREEN);
	}

	public static Vector3 PenAt(int playerId) { return GameObject.Find(playerId.ToString()).transform.position; }

	/// <summary>Captures what the program prints while the action runs.</summary>
	public static string Printed(Action action)
	{
		TextWriter before = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { action(); } finally { Console.SetOut(before); }
		return output.ToString();
	}
}

// Stand-in for the host program that Unity builds: starts the scene and runs its frames at 50 a
// second, with typed commands on standard input standing in for the mouse, touch and keyboard.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityPlayer
{
	public static class Program
	{
		const string Usage = "commands: click X Y | drag X1 Y1 X2 Y2 | key Escape | type TEXT | wait SECONDS | show | quit";

		public static void Main()
		{
			Scene.Build();
			var commands = new ConcurrentQueue<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
				commands.Enqueue("quit");
			}) { IsBackground = true }.Start();

			Console.WriteLine(Usage);
			var clock = Stopwatch.StartNew();
			int busyUntil = 0;
			while (!Engine.QuitRequested)
			{
				// A command waits until the input before it has been taken and its result drawn.
				if (Engine.InputPending) busyUntil = Engine.FrameCount + 2;
				else if (Engine.FrameCount >= busyUntil && commands.TryDequeue(out string line))
				{
					if (line.Trim() == "quit") break;
					busyUntil = Run(line.Trim());
				}
				Engine.Step();
				int ahead = Engine.FrameCount * 20 - (int)clock.ElapsedMilliseconds;
				if (ahead > 0) Thread.Sleep(ahead);
			}
		}

		/// <summary>Runs one command; answers the frame until which the next one waits.</summary>
		static int Run(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float[] numbers = words.Skip(1).Select(w => float.TryParse(w, out float f) ? f : float.NaN).ToArray();
			string command = words.Length > 0 ? words[0] : string.Empty;
			if (command == "click" && numbers.Length == 2) Engine.Click(numbers[0], numbers[1]);
			else if (command == "drag" && numbers.Length == 4) Engine.Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
			else if (command == "key" && words.Length == 2 && Enum.TryParse(words[1], out KeyCode key)) Engine.KeyDown(key);
			else if (command == "type") Engine.TypeText(line.Length > 5 ? line.Substring(5) : string.Empty);
			else if (command == "wait" && numbers.Length == 1) return Engine.FrameCount + (int)(numbers[0] / Time.fixedDeltaTime);
			else if (command == "show") Show();
			else Console.WriteLine(Usage);
			// One frame takes the input, the next draws what it did.
			return Engine.FrameCount + 2;
		}

		static void Show()
		{
			var gui = (GUIScript)Object.FindObjectOfType(typeof(GUIScript));
			Console.WriteLine("screen: " + gui.CurrentScreen);
			foreach (Drawn d in Engine.Drawn) Console.WriteLine(d);
			for (int id = 0; id <= 3; id++)
			{
				GameObject pen = GameObject.Find(id.ToString());
				if (pen) Console.WriteLine("pen " + id + " at " + pen.transform.position);
			}
			var text = GameObject.Find("PlayerTurnText").guiText.text;
			if (text != string.Empty) Console.WriteLine("text: " + text);
			Console.WriteLine("end of show");
		}
	}
}

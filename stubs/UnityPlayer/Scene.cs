// Stand-in for the host's part of Unity: builds in code the scene that the game's scripts expect
// (the editor's scene and prefabs are not part of the scripts), with blank placeholder pens.
using UnityEngine;

namespace UnityPlayer
{
	public static class Scene
	{
		// The playing surface lies in the x-y plane around the origin.
		public const float TableWidth = 24, TableHeight = 16;
		public const float PenSize = 1.2f, PenDrag = 1;
		static readonly Vector3[] spawnPoints = { new Vector3(-5, 0, 0), new Vector3(5, 0, 0), new Vector3(0, 5, 0), new Vector3(0, -5, 0) };

		static GameObject Make(string name, Vector3 position)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			return go;
		}

		static GameObject WithAudio(string name, float volume)
		{
			var go = new GameObject(name);
			go.AddComponent<AudioSource>().volume = volume;
			return go;
		}

		public static void Build()
		{
			WithAudio("GameBackgroundMusic", 0.5f);
			Make("Table", Vector3.zero).AddComponent<Collider>().size = new Vector3(TableWidth, TableHeight, 1);
			for (int i = 0; i < spawnPoints.Length; i++) Make("InitPosPen" + i, spawnPoints[i]);
			Make("CircularMark", Vector3.zero);
			var turnText = new GameObject("PlayerTurnText");
			turnText.AddComponent<GUIText>();

			var camera = Make("Main Camera", new Vector3(0, 0, -20));
			camera.AddComponent<Camera>();
			camera.AddComponent<UpdateFrame>().PlayerTurnText = turnText;
			camera.AddComponent<GameModel>();

			var gui = new GameObject("GUI");
			gui.AddComponent<GUIScript>();
			var sound = gui.AddComponent<SoundEffect>();
			sound.ForceAudio = WithAudio("ForceAudio", 1);
			sound.HitAudio = WithAudio("HitAudio", 1);
			sound.ButtonSound = WithAudio("ButtonSound", 1);
			gui.AddComponent<SwipeOverPen>();
			gui.AddComponent<SoomlaInAppPurchase>();

			for (int id = 1; id <= 10; id++)
			{
				var pen = new GameObject("Pen_" + id);
				pen.AddComponent<Rigidbody>().drag = PenDrag;
				pen.AddComponent<Collider>().size = new Vector3(PenSize, PenSize, PenSize);
				var label = new GameObject("PlayerNameLabel");
				label.AddComponent<TextMesh>();
				label.transform.SetParent(pen.transform);
				Engine.AddResource("Prefeb/Pens/Pen_" + id, pen);
			}
		}
	}
}

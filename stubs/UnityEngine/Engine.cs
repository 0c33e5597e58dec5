// Stand-in for the Unity engine's player loop: the control surface that the host program
// (stubs/UnityPlayer) and the tests use to run frames, inject input and read what the last GUI
// pass drew. A frame is 0.02 s of game time: Start, FixedUpdate, physics, Update, coroutines,
// OnGUI, found by reflection as Unity finds its messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Below this speed a body stops.</summary>
		public const float StopSpeed = 0.3f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Queue<Action> inputFrames = new Queue<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		internal static Vector2? pendingClick;
		internal static string pendingText;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static Touch[] touches = new Touch[0];
		internal static Vector3 mousePosition;
		internal static bool mouseDown, mouseUp;

		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }
		/// <summary>What the last GUI pass drew, in drawing order.</summary>
		public static List<Drawn> Drawn { get; } = new List<Drawn>();
		/// <summary>Exceptions thrown by scripts; each is printed and the frame goes on, as in Unity.</summary>
		public static List<Exception> Errors { get; } = new List<Exception>();
		/// <summary>True while injected input waits for its frames.</summary>
		public static bool InputPending { get { return inputFrames.Count > 0; } }

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public int wakeFrame;
		}

		/// <summary>Removes every object and all state, as a fresh start of the program.</summary>
		public static void Reset()
		{
			foreach (GameObject o in objects.ToList()) Object.Destroy(o);
			Resources.assets.Clear();
			routines.Clear();
			inputFrames.Clear();
			Drawn.Clear();
			Errors.Clear();
			FrameCount = 0;
			QuitRequested = false;
			pendingText = null;
			AudioListener.volume = 1;
			ClearInput();
			PlayerPrefs.Reload();
		}

		/// <summary>Makes a scene object an asset that Resources.Load finds under the path.</summary>
		public static void AddResource(string path, GameObject asset)
		{
			objects.Remove(asset);
			foreach (Transform child in asset.transform.children) objects.Remove(child.gameObject);
			Resources.assets[path] = asset;
		}

		public static void Click(float x, float y)
		{
			inputFrames.Enqueue(() => { pendingClick = new Vector2(x, y); SetMouse(x, y); mouseDown = mouseUp = true; });
		}

		/// <summary>Press, move and release over a few frames: mouse button 0 and one touch.</summary>
		public static void Drag(float x1, float y1, float x2, float y2)
		{
			const int moves = 4;
			inputFrames.Enqueue(() => { SetMouse(x1, y1); mouseDown = true; touches = new[] { new Touch { phase = TouchPhase.Began } }; });
			for (int i = 1; i <= moves; i++)
			{
				float step = i;
				inputFrames.Enqueue(() =>
				{
					SetMouse(x1 + (x2 - x1) * step / moves, y1 + (y2 - y1) * step / moves);
					// Screen y grows upward, GUI y downward.
					touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2((x2 - x1) / moves, (y1 - y2) / moves) } };
				});
			}
			inputFrames.Enqueue(() => { SetMouse(x2, y2); mouseUp = true; touches = new[] { new Touch { phase = TouchPhase.Ended } }; });
		}

		public static void KeyDown(KeyCode key) { inputFrames.Enqueue(() => keysDown.Add(key)); }
		public static void TypeText(string text) { pendingText = text; }

		static void SetMouse(float x, float y) { mousePosition = new Vector3(x, Screen.height - y, 0); }

		static void ClearInput()
		{
			pendingClick = null;
			keysDown.Clear();
			touches = new Touch[0];
			mouseDown = mouseUp = false;
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		static void Frame()
		{
			FrameCount++;
			if (inputFrames.Count > 0) inputFrames.Dequeue()();
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in Behaviours()) Call(b, "FixedUpdate");
			Physics();
			foreach (MonoBehaviour b in Behaviours()) Call(b, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (!r.owner) routines.Remove(r);
				else if (r.wakeFrame <= FrameCount && !Advance(r)) routines.Remove(r);
			}
			Drawn.Clear();
			foreach (MonoBehaviour b in Behaviours())
			{
				GUI.BeginPass();
				Call(b, "OnGUI");
			}
			ClearInput();
		}

		static List<MonoBehaviour> Behaviours()
		{
			return objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
		}

		internal static void Awake(Component c)
		{
			if (c is MonoBehaviour b) Call(b, "Awake");
		}

		/// <summary>Calls a script's method of that name with no arguments, private ones included.</summary>
		internal static void Call(MonoBehaviour b, string name)
		{
			if (!b) return;
			var key = (b.GetType(), name);
			if (!messages.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = b.GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[key] = m;
			}
			if (m == null) return;
			try
			{
				if (m.Invoke(b, null) is IEnumerator routine) StartCoroutine(b, routine);
			}
			catch (TargetInvocationException e)
			{
				Errors.Add(e.InnerException);
				Console.Error.WriteLine("Exception in " + b.GetType().Name + "." + name + ": " + e.InnerException);
			}
		}

		/// <summary>Runs the routine to its first yield at once, as Unity does.</summary>
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var r = new Routine { owner = owner, body = body };
			if (Advance(r)) routines.Add(r);
			return new Coroutine();
		}

		static bool Advance(Routine r)
		{
			if (!r.body.MoveNext()) return false;
			int frames = 1;
			if (r.body.Current is WaitForSeconds w)
				frames = Math.Max(1, (int)Math.Ceiling(w.seconds / Time.fixedDeltaTime - 0.001));
			r.wakeFrame = FrameCount + frames;
			return true;
		}

		/// <summary>
		/// A non-kinematic body moves by its velocity, slows by its drag and stops below StopSpeed;
		/// bodies whose colliders overlap in x-y and close in on each other bounce apart, exchanging
		/// momentum along the line between their centres by their masses.
		/// </summary>
		static void Physics()
		{
			float dt = Time.fixedDeltaTime;
			List<Rigidbody> bodies = objects.Select(o => o.rigidbody).Where(b => b && !b.isKinematic).ToList();
			foreach (Rigidbody b in bodies)
			{
				b.transform.position += b.velocity * dt;
				b.velocity = b.velocity * Math.Max(0, 1 - b.drag * dt);
				if (b.velocity.magnitude < StopSpeed) b.velocity = Vector3.zero;
			}
			for (int i = 0; i < bodies.Count; i++)
				for (int j = i + 1; j < bodies.Count; j++)
					Bounce(bodies[i], bodies[j]);
		}

		static void Bounce(Rigidbody a, Rigidbody b)
		{
			if (!a.collider || !b.collider) return;
			Bounds ba = a.collider.bounds, bb = b.collider.bounds;
			if (ba.max.x < bb.min.x || bb.max.x < ba.min.x || ba.max.y < bb.min.y || bb.max.y < ba.min.y) return;
			Vector3 between = bb.center - ba.center;
			between.z = 0;
			float length = between.magnitude;
			if (length == 0) return;
			Vector3 n = between / length;
			float va = Dot(a.velocity, n), vb = Dot(b.velocity, n);
			if (va - vb <= 0) return;
			float total = a.mass + b.mass;
			float newA = ((a.mass - b.mass) * va + 2 * b.mass * vb) / total;
			float newB = ((b.mass - a.mass) * vb + 2 * a.mass * va) / total;
			a.velocity += n * (newA - va);
			b.velocity += n * (newB - vb);
		}

		static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	}
}

// Stand-in for the Unity engine's object model (Object, GameObject, components, MonoBehaviour)
// and its small services (Time, Screen, Application, PlayerPrefs, Resources, Debug): only the
// members that the game's scripts and the other stand-ins call. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object counts as null, as in Unity.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (!a || !b) return !a && !b;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : base.Equals(other); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		/// <summary>
		/// Only a GameObject can be copied here, where Unity copies any Object, so a component
		/// passed in throws InvalidCastException. Components are shallow member copies, so their
		/// references into the copied hierarchy still point at the source, unlike Unity, which
		/// remaps them to the copies.
		/// </summary>
		public static Object Instantiate(Object original) { return Clone((GameObject)original, null); }

		static GameObject Clone(GameObject source, Transform parent)
		{
			var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
			copy.transform.position = source.transform.position;
			if (parent != null) copy.transform.SetParent(parent);
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				var clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				Engine.Awake(clone);
			}
			foreach (Transform child in source.transform.children)
				Clone(child.gameObject, copy.transform);
			return copy;
		}

		/// <summary>
		/// Destruction takes effect at once here, while Unity defers it to the end of the current
		/// frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (!obj) return;
			obj.destroyed = true;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList()) Destroy(child.gameObject);
				foreach (Component c in go.components) c.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				Engine.objects.Remove(go);
			}
			else if (obj is Component c)
				c.gameObject.components.Remove(c);
		}

		/// <summary>
		/// Does nothing in this stub, where Unity keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type)
		{
			return Engine.objects.SelectMany(o => o.components).FirstOrDefault(c => c && type.IsInstanceOfType(c));
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public static GameObject Find(string name) { return Engine.objects.Find(o => o.name == name); }

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Engine.Awake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		/// <summary>Calls the named method, private ones included, on every script of the object.</summary>
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
				Engine.Call(b, methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return gameObject.collider; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		Vector3 worldPosition;
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>Moving a transform moves its children with it.</summary>
		public Vector3 position
		{
			get { return worldPosition; }
			set
			{
				Vector3 delta = value - worldPosition;
				worldPosition = value;
				foreach (Transform child in children) child.position += delta;
			}
		}
		/// <summary>
		/// This stub never removes the transform from its old parent's children and throws on null,
		/// while Unity detaches it from the old parent and takes null to mean no parent.
		/// </summary>
		public void SetParent(Transform newParent)
		{
			parent = newParent;
			newParent.children.Add(this);
		}
		public Transform FindChild(string childName) { return children.Find(c => c.name == childName); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public static void print(object message) { Debug.Log(message); }
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class ScriptableObject : Object { }
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum ForceMode { Impulse }

	public class Rigidbody : Component
	{
		bool kinematic;
		public float mass = 1;
		public float drag;
		public Vector3 velocity;
		/// <summary>A kinematic body is moved only by the scripts; making one kinematic stops it.</summary>
		public bool isKinematic
		{
			get { return kinematic; }
			set { kinematic = value; if (value) velocity = Vector3.zero; }
		}
		/// <summary>An impulse: the velocity changes at once by force / mass.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (!kinematic) velocity += force / mass;
		}
	}

	/// <summary>A box of the given size around the object's position.</summary>
	public class Collider : Component
	{
		public Vector3 size = new Vector3(1, 1, 1);
		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public void Play() { Debug.Log("(sound) " + name); }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class GUIElement : Behaviour { }
	public class GUIText : GUIElement
	{
		public string text = string.Empty;
		public Color color = new Color(1, 1, 1, 1);
	}
	public class TextMesh : Component
	{
		public string text = string.Empty;
	}
	public class Camera : Behaviour
	{
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public static class Time
	{
		/// <summary>
		/// A constant here; in Unity fixedDeltaTime is a settable property whose default is 0.02.
		/// </summary>
		public const float fixedDeltaTime = 0.02f;
		public static float time { get { return Engine.FrameCount * fixedDeltaTime; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 here; in Unity these report the real window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
	}

	public static class Application
	{
		/// <summary>The folder named by the GAME_DATA_DIR environment variable, else a per-user one.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TableGame");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static void Quit()
		{
			Debug.Log("Application.Quit: the program ends");
			Engine.QuitRequested = true;
		}
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	/// <summary>Kept in prefs.json in Application.persistentDataPath, written at every change.</summary>
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}
		static Store store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }
		static Store Prefs
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return store;
			}
		}
		internal static void Reload() { store = null; }
		static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(store)); }

		public static int GetInt(string key) { return Prefs.Ints.TryGetValue(key, out int v) ? v : 0; }
		public static float GetFloat(string key) { return Prefs.Floats.TryGetValue(key, out float v) ? v : 0; }
		public static string GetString(string key) { return Prefs.Strings.TryGetValue(key, out string v) ? v : string.Empty; }
		public static void SetInt(string key, int value) { Prefs.Ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Prefs.Floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Prefs.Strings[key] = value; Save(); }
	}
}

// Stand-in for the Unity engine's immediate-mode GUI and input: GUI records what each pass draws
// (for the start program's `show` and the tests) and lets a click fire the first button drawn
// under it; Input answers from the input that Engine.cs injects for the frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : ScriptableObject { }

	public class GUIStyle
	{
		public string name;
		/// <summary>
		/// The new style carries only the name, whereas Unity's conversion from a string looks the
		/// style up by that name in the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
	}

	/// <summary>One thing drawn by the last GUI pass, with its rectangle on the screen.</summary>
	public class Drawn
	{
		public string Kind, Text, Style;
		public Rect Rect;
		public override string ToString() { return string.Format("{0} {1} \"{2}\" style={3}", Kind, Rect, Text, Style); }
	}

	public static class GUI
	{
		struct Area { public Vector2 offset; public Rect clip; }
		static readonly Stack<Area> areas = new Stack<Area>();
		static Area area;

		public static Matrix4x4 matrix { get; set; }
		public static GUISkin skin { get; set; }

		internal static void BeginPass()
		{
			matrix = Matrix4x4.identity;
			areas.Clear();
			area = new Area { clip = new Rect(0, 0, Screen.width, Screen.height) };
		}

		static Rect ToScreen(Rect r)
		{
			Vector3 s = matrix.scale, t = matrix.translation;
			return new Rect((r.x + area.offset.x) * s.x + t.x, (r.y + area.offset.y) * s.y + t.y, r.width * s.x, r.height * s.y);
		}

		static Rect Record(string kind, Rect r, string text, GUIStyle style)
		{
			Rect onScreen = ToScreen(r);
			Engine.Drawn.Add(new Drawn { Kind = kind, Rect = onScreen, Text = text, Style = style == null ? null : style.name });
			return onScreen;
		}

		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, style); }
		public static void Label(Rect position, string text) { Record("Label", position, text, "label"); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, style); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Rect onScreen = Record("Button", position, text, style);
			// A pending click fires the first button drawn over it inside the current clip and is
			// then cleared, so a later overlapping button in the same pass gets nothing; Unity
			// instead fires a button on the release of a press that began over it.
			if (Engine.pendingClick is Vector2 click && onScreen.Contains(click) && area.clip.Contains(click))
			{
				Engine.pendingClick = null;
				return true;
			}
			return false;
		}

		/// <summary>Text typed with Engine.TypeText replaces the field's content.</summary>
		public static string TextField(Rect position, string text, int maxLength)
		{
			if (Engine.pendingText != null)
			{
				text = Engine.pendingText.Length > maxLength ? Engine.pendingText.Substring(0, maxLength) : Engine.pendingText;
				Engine.pendingText = null;
			}
			Record("TextField", position, text, "textfield");
			return text;
		}

		static void Push(Rect screenArea, Vector2 offset)
		{
			areas.Push(area);
			Rect c = area.clip;
			float x = Mathf.Max(c.x, screenArea.x), y = Mathf.Max(c.y, screenArea.y);
			float right = Mathf.Min(c.x + c.width, screenArea.x + screenArea.width);
			float bottom = Mathf.Min(c.y + c.height, screenArea.y + screenArea.height);
			area = new Area { offset = offset, clip = new Rect(x, y, Mathf.Max(0, right - x), Mathf.Max(0, bottom - y)) };
		}

		public static void BeginGroup(Rect position)
		{
			Push(ToScreen(position), area.offset + new Vector2(position.x, position.y));
		}
		public static void EndGroup() { area = areas.Pop(); }

		/// <summary>The scroll position comes back clamped to the content's size.</summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			// No scrollbars are drawn or given room, and both alwaysShow flags go unread, whereas
			// Unity draws scrollbars and takes their space from the view.
			scrollPosition.x = Mathf.Min(Mathf.Max(0, scrollPosition.x), Mathf.Max(0, viewRect.width - position.width));
			scrollPosition.y = Mathf.Min(Mathf.Max(0, scrollPosition.y), Mathf.Max(0, viewRect.height - position.height));
			Push(ToScreen(position), area.offset + new Vector2(position.x, position.y) - scrollPosition);
			return scrollPosition;
		}
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return BeginScrollView(position, scrollPosition, viewRect, false, false);
		}
		public static void EndScrollView() { area = areas.Pop(); }
	}

	public enum KeyCode { None, Escape }
	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static int touchCount { get { return Engine.touches.Length; } }
		public static Touch[] touches { get { return Engine.touches; } }
		/// <summary>Screen pixels, origin bottom left.</summary>
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
		/// <summary>
		/// Only button 0 ever reports a press or release here, whereas Unity also reports buttons 1
		/// and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Engine.mouseUp; }
	}
}

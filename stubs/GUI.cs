// Stand-in of the engine's immediate-mode GUI and gizmos: nothing is drawn; every element is
// recorded for the frame (kind, style, text, rect), and a button answers a typed `press`.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Texture : Object { }

	public class GUIElement
	{
		public string kind, style, text;
		public Rect? rect;
		public float alpha = 1;
		public override string ToString() => kind + " " + style + (string.IsNullOrEmpty(text) ? "" : " \"" + text.Replace("\n", "\\n") + "\"") + (rect.HasValue ? " " + rect : "") + (alpha < 1 ? " alpha " + Vector3.Show(alpha) : "");
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public Vector2 contentOffset;
		public float fixedWidth, fixedHeight;
		public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(string name) { this.name = name; }

		// A style named in a string is the current skin's, or a blank one (missing art).
		public static implicit operator GUIStyle(string name) => GUI.skin != null ? GUI.skin.FindStyle(name) : new GUIStyle(name);
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle("box"), button = new GUIStyle("button"), label = new GUIStyle("label");
		public GUIStyle verticalSliderThumb = new GUIStyle("verticalsliderthumb"), horizontalSliderThumb = new GUIStyle("horizontalsliderthumb");
		public GUIStyle verticalScrollbar = new GUIStyle("verticalscrollbar"), verticalScrollbarThumb = new GUIStyle("verticalscrollbarthumb");
		public GUIStyle[] customStyles = new GUIStyle[0];

		/// <summary>
		/// Unity's FindStyle returns null for an unknown name; here only custom, box, button and
		/// label are searched, and a miss gives a new blank style of that name.
		/// </summary>
		public GUIStyle FindStyle(string styleName) =>
			customStyles.Concat(new[] { box, button, label }).FirstOrDefault(s => s != null && s.name == styleName) ?? new GUIStyle(styleName);
	}

	public sealed class GUILayoutOption
	{
		internal float width = -1, height = -1;
	}

	public static class GUI
	{
		public static GUISkin skin;
		/// <summary>
		/// Only this color's alpha is used, copied onto each recorded element; unlike Unity,
		/// nothing is tinted.
		/// </summary>
		public static Color color = Color.white;
		public static int depth;
		static List<GUIElement> elements = new List<GUIElement>();
		static string queuedPress, press;
		static bool pressed;

		// The elements recorded in the last frame.
		public static IReadOnlyList<GUIElement> recorded { get; private set; } = new GUIElement[0];

		// The first button with this style name or text answers true in the next frame.
		internal static IReadOnlyList<GUIElement> recordedNow => elements;

		public static void Press(string name) { queuedPress = name; }

		internal static void BeginFrame()
		{
			elements = new List<GUIElement>();
			press = queuedPress;
			queuedPress = null;
			pressed = false;
		}

		internal static void EndFrame()
		{
			recorded = elements;
			if (press != null && !pressed)
				Debug.Log("No button \"" + press + "\" in this frame");
		}

		internal static GUIElement Record(string kind, GUIStyle style, string text, Rect? rect)
		{
			var e = new GUIElement { kind = kind, style = style?.name ?? "", text = text, rect = rect, alpha = color.a };
			elements.Add(e);
			return e;
		}

		internal static bool Pressed(GUIElement e)
		{
			if (pressed || press == null || (e.style != press && e.text != press))
				return false;
			pressed = true;
			return true;
		}

		public static void Box(Rect position, string text) => Box(position, text, "box");
		public static void Box(Rect position, string text, GUIStyle style) => Record("Box", style, text, position);
		public static void Label(Rect position, string text) => Label(position, text, "label");
		public static void Label(Rect position, string text, GUIStyle style) => Record("Label", style, text, position);
		public static bool Button(Rect position, string text) => Button(position, text, "button");
		public static bool Button(Rect position, string text, GUIStyle style) => Pressed(Record("Button", style, text, position));
		public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill);
		/// <summary>
		/// The scaleMode argument is ignored, where Unity uses it to fit the image into the rect.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => Record("DrawTexture", null, image?.name ?? "", position);
		// While button 0 is held with the pointer on the slider, the value follows the pointer.
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue)
		{
			var pointer = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (Input.GetMouseButton(0) && position.Contains(pointer))
				value = Mathf.Lerp(topValue, bottomValue, (pointer.y - position.y) / position.height);
			Record("VerticalSlider", null, value.ToString("0.##"), position);
			return value;
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) => new GUILayoutOption { width = width };
		public static GUILayoutOption Height(float height) => new GUILayoutOption { height = height };

		static Rect? Size(GUILayoutOption[] options)
		{
			float w = options.Select(o => o.width).FirstOrDefault(v => v >= 0, 0);
			float h = options.Select(o => o.height).FirstOrDefault(v => v >= 0, 0);
			return new Rect(0, 0, w, h);
		}

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		/// <summary>
		/// Unlike Unity's GUILayout, nothing is laid out or scrolled: the position comes back
		/// unchanged, and the Begin/End and Space calls do nothing.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
		public static void EndScrollView() { }
		public static void Space(float pixels) { }

		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Record("Box", style, text, Size(options));
		public static void Label(string text, params GUILayoutOption[] options) => Label(text, "label", options);
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Record("Label", style, text, Size(options));
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Pressed(GUI.Record("Button", style, text, Size(options)));
	}

	public static class GUILayoutUtility
	{
		static readonly Rect none = new Rect(0, 0, 1, 1);
		public static Rect GetLastRect() => GUI.recordedNow.LastOrDefault()?.rect ?? none;
	}

	public enum EventType { Layout, Repaint }

	// The stand-in runs each OnGUI once a frame, and that one pass is the repaint.
	public class Event
	{
		public static Event current { get; } = new Event();
		public EventType type => EventType.Repaint;
	}

	public static class GUIUtility
	{
		// The GUI is not drawn, so a rotation of it changes nothing that is recorded.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawSphere(Vector3 center, float radius) => GUI.Record("GizmoSphere", null, center + " r " + radius, null);
		public static void DrawLine(Vector3 from, Vector3 to) => GUI.Record("GizmoLine", null, from + " to " + to, null);
	}
}

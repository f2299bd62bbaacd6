// Stand-in for Unity's UnityEngine IMGUI and input types (GUI, GUIUtility, GUIStyle, Event, EventType, KeyCode): plain state, no engine.
using System;

namespace UnityEngine {
	public static class GUI {
		static string focused = "";
		internal static string nextControlName;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which renders the texture during a repaint
		/// event.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image){}
		/// <summary>
		/// Both Label overloads draw nothing here, while Unity renders the text.
		/// </summary>
		public static void Label(Rect position, string text){}
		public static void Label(Rect position, string text, GUIStyle style){}
		public static void FocusControl(string name){ focused = name ?? ""; }
		public static string GetNameOfFocusedControl(){ return focused; }
		public static void SetNextControlName(string name){ nextControlName = name; }
	}

	public static class GUIUtility {
		static int lastId;
		public static int hotControl { get; set; }
		/// <summary>
		/// Each call returns a new, ever larger number, unlike Unity, where the same sequence of
		/// calls gives the same IDs in every event of a frame.
		/// </summary>
		public static int GetControlID(FocusType focus){ return ++lastId; }
	}

	public enum FocusType { Passive = 2 }
	public enum TextAnchor { UpperCenter = 1 }

	public class GUIStyleState {
		public Color textColor { get; set; }
	}

	public class GUIStyle {
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	[Flags]
	public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }

	// The lower-case names are Unity's old spellings, kept as aliases with the same values.
	public enum EventType {
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
		Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
		mouseDown = MouseDown, mouseUp = MouseUp, mouseMove = MouseMove, mouseDrag = MouseDrag, repaint = Repaint, ignore = Ignore
	}

	// Values follow ASCII for printable keys.
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Equals = 61,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public class Event {
		public static Event current { get; set; }
		public EventType type { get; set; }
		public Vector2 mousePosition { get; set; }
		public Vector2 delta { get; set; }
		public int button { get; set; }
		public int clickCount { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public string commandName { get; set; }
		public EventModifiers modifiers { get; set; }
		public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
		public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
		public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }
		public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
		public void Use(){ type = EventType.Used; }
	}
}

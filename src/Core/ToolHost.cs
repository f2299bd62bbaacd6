using UnityEngine;

namespace Core
{
	/// <summary>
	/// The GUI event being handled, as the widgets read it. The type is kept as it was when the
	/// event arrived, so later widgets still see it after an earlier one has used the event.
	/// </summary>
	public class ToolHost
	{
		private bool used;

		public EventType Type { get; private set; }
		public Event Current { get { return Event.current; } }
		public int Button { get { return Event.current.button; } }
		public KeyCode Key { get { return Event.current.keyCode; } }
		public Vector2 Delta { get { return Event.current.delta; } }
		public bool Control { get { return Event.current.control; } }
		public bool Command { get { return Event.current.command; } }
		public bool Alt { get { return Event.current.alt; } }
		public bool Shift { get { return Event.current.shift; } }
		public string FocusedControl { get { return GUI.GetNameOfFocusedControl(); } }

		/// <summary>
		/// True while a text field has the keyboard.
		/// </summary>
		public bool IsInputActive { get { return !string.IsNullOrEmpty(FocusedControl); } }

		public bool Used {
			get { return used || Event.current.type == EventType.Used; }
			set { used = value; }
		}

		public void Begin(Event e)
		{
			Type = e.type;
			used = false;
		}

		public void Use()
		{
			used = true;
		}
	}
}

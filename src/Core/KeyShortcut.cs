using System; using System.IO;
using UnityEditor; using UnityEditorInternal;
using UnityEngine; using Core;
namespace Core {
    /// <summary>
    /// Describes one shortcut: the key, the modifiers that must be held, and the handler to invoke.
    /// </summary>
    public class KeyShortcut {
        public ShortcutHandler Handler;
        public KeyCode Key;
        public bool Control;
        public bool Alt;
        public bool Shift;
        public bool Command;
        public bool Repeat;

        /// <summary>
        /// Each shorter constructor forwards to the full one, and every modifier it omits defaults
        /// to false. For example, new KeyShortcut(KeyCode.A, h, true) means Control+A only. The
        /// shorter forms take Shift second, and the six-argument form ends with the repeat flag.
        /// </summary>
        public KeyShortcut(KeyCode key, ShortcutHandler handler) : this(key, handler, false, false, false, false, false) { }

        public KeyShortcut(KeyCode key, ShortcutHandler handler, bool control) : this(key, handler, control, false, false, false, false) { }

        public KeyShortcut(KeyCode key, ShortcutHandler handler, bool control, bool shift) : this(key, handler, control, false, shift, false, false) { }

        public KeyShortcut(KeyCode key, ShortcutHandler handler, bool control, bool shift, bool alt) : this(key, handler, control, alt, shift, false, false) { }

        public KeyShortcut(KeyCode key, ShortcutHandler handler, bool control, bool shift, bool alt, bool repeat) : this(key, handler, control, alt, shift, false, repeat) { }

        public KeyShortcut(KeyCode key, ShortcutHandler handler, bool control, bool alt, bool shift, bool command, bool repeat) {
            this.Key = key;
            this.Control = control;
            this.Alt = alt;
            this.Shift = shift;
            this.Command = command;
            this.Repeat = repeat;
            this.Handler = handler;
        }
        public class CommandNames
        {
            public static string SelectAllCommand = "SelectAll";
}
} }

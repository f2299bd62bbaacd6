// Stand-in for Unity's UnityEditor services (Selection, EditorPrefs, Undo, AssetDatabase, files, IMGUI helpers): in-memory state, no editor.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor {
	public enum MouseCursor { Arrow, MoveArrow, RotateArrow, ScaleArrow }

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class MenuItem : Attribute {
		public string menuItem;
		public MenuItem(string itemName){ menuItem = itemName; }
	}

	public static class Selection {
		static Object[] selected = new Object[0];
		// Like the editor, a new selection reaches every open window's OnSelectionChange.
		public static Object[] objects { get { return selected; } set { selected = value ?? new Object[0]; EditorWindow.SelectionChanged(); } }
	}

	public static class EditorPrefs {
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue){ return prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
		public static bool GetBool(string key, bool defaultValue){ return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue){ return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue){ return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue){ return Get(key, defaultValue); }
		public static void SetBool(string key, bool value){ prefs[key] = value; }
		public static void SetInt(string key, int value){ prefs[key] = value; }
		public static void SetFloat(string key, float value){ prefs[key] = value; }
		public static void SetString(string key, string value){ prefs[key] = value; }
		public static void DeleteAll(){ prefs.Clear(); }
	}

	public static class EditorApplication {
		public delegate void CallbackFunction();
		// The host calls this once per frame, as the editor loop does.
		public static CallbackFunction update;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static double timeSinceStartup { get { return clock.Elapsed.TotalSeconds; } }
	}

	// Each record keeps a shallow copy of the object's own fields (those declared below UnityEngine.Object).
	// Undo and redo swap the recorded values with the current ones, so the same record serves both ways.
	public static class Undo {
		public delegate void UndoRedoCallback();
		public static UndoRedoCallback undoRedoPerformed;
		sealed class Record { public Object target; public Dictionary<FieldInfo, object> values; }
		static readonly List<List<Record>> undoStack = new List<List<Record>>(), redoStack = new List<List<Record>>();
		static bool groupClosed = true;
		public static void RegisterCompleteObjectUndo(Object objectToUndo, string name){
			if(objectToUndo == null) return;
			redoStack.Clear();
			if(groupClosed || undoStack.Count == 0){ undoStack.Add(new List<Record>()); groupClosed = false; }
			undoStack[undoStack.Count - 1].Add(new Record { target = objectToUndo, values = Snapshot(objectToUndo) });
		}
		public static void IncrementCurrentGroup(){ groupClosed = true; }
		public static void ClearUndo(Object identifier){
			foreach(List<List<Record>> stack in new[] { undoStack, redoStack }){
				foreach(List<Record> group in stack) group.RemoveAll(r => ReferenceEquals(r.target, identifier));
				stack.RemoveAll(group => group.Count == 0);
			}
		}
		public static void PerformUndo(){ Swap(undoStack, redoStack, true); }
		public static void PerformRedo(){ Swap(redoStack, undoStack, false); }
		static void Swap(List<List<Record>> from, List<List<Record>> to, bool backwards){
			if(from.Count == 0) return;
			List<Record> group = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			for(int i = 0; i < group.Count; i++){
				Record r = group[backwards ? group.Count - 1 - i : i];
				Dictionary<FieldInfo, object> now = Snapshot(r.target);
				foreach(KeyValuePair<FieldInfo, object> kv in r.values) kv.Key.SetValue(r.target, kv.Value);
				r.values = now;
			}
			to.Add(group);
			groupClosed = true;
			if(undoRedoPerformed != null) undoRedoPerformed();
		}
		static Dictionary<FieldInfo, object> Snapshot(Object o){
			Dictionary<FieldInfo, object> d = new Dictionary<FieldInfo, object>();
			for(Type t = o.GetType(); t != typeof(Object); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) d[f] = f.GetValue(o);
			return d;
		}
	}

	public static class AssetDatabase {
		static readonly Dictionary<Object, string> paths = new Dictionary<Object, string>();
		// Records the path and writes a small placeholder file there (not a real asset).
		public static void CreateAsset(Object asset, string path){
			paths[asset] = path;
			string dir = Path.GetDirectoryName(path);
			if(!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(path, "Stand-in asset written by the Unity stand-in, not a Unity asset.\ntype: " + asset.GetType().FullName + "\nname: " + asset.name + "\n");
		}
		public static string GetAssetPath(Object assetObject){ return assetObject != null && paths.TryGetValue(assetObject, out string p) ? p : ""; }
		public static void ImportAsset(string path){}
		public static void SaveAssets(){}
	}

	public static class EditorUtility {
		// No dialog: answers as if the user accepted the default name in the given folder (or the folder of a given file).
		public static string SaveFilePanel(string title, string directory, string defaultName, string extension){
			directory = directory ?? "";
			if(File.Exists(directory)) directory = Path.GetDirectoryName(directory);
			return Path.GetFullPath(Path.Combine(directory, defaultName + "." + extension));
		}
	}

	public static class FileUtil {
		// The project is the current working folder.
		public static string GetProjectRelativePath(string path){
			string full = Path.GetFullPath(path), root = Path.GetFullPath(Directory.GetCurrentDirectory()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return full.StartsWith(root, StringComparison.Ordinal) ? full.Substring(root.Length).Replace('\\', '/') : "";
		}
	}

	// Reports a shader's texture properties, as listed in Shader.TexturePropertyNames.
	public static class ShaderUtil {
		public enum ShaderPropertyType { TexEnv = 4 }
		public static int GetPropertyCount(Shader s){ return s == null ? 0 : s.TexturePropertyNames.Count; }
		public static ShaderPropertyType GetPropertyType(Shader s, int propertyIdx){ return ShaderPropertyType.TexEnv; }
		public static string GetPropertyName(Shader s, int propertyIdx){ return s.TexturePropertyNames[propertyIdx]; }
	}

	public static class EditorGUI {
		public static void DrawRect(Rect rect, Color color){}
		// Minimal text field: while it has focus, a KeyDown appends a printable character or Backspace deletes the last one.
		public static string TextField(Rect position, string text, GUIStyle style){
			string controlName = GUI.nextControlName;
			GUI.nextControlName = null;
			Event e = Event.current;
			if(string.IsNullOrEmpty(controlName) || controlName != GUI.GetNameOfFocusedControl() || e == null || e.type != EventType.KeyDown) return text;
			text = text ?? "";
			if(e.keyCode == KeyCode.Backspace){
				if(text.Length > 0) text = text.Substring(0, text.Length - 1);
				e.Use();
			}else if(e.character != '\0' && !char.IsControl(e.character)){
				text += e.character;
				e.Use();
			}
			return text;
		}
	}

	// No picker UI: the host sets PickedObject and then sends the "ObjectSelectorUpdated" command.
	public static class EditorGUIUtility {
		public static int PickerControlId { get; private set; }
		public static Object PickedObject { get; set; }
		public static void ShowObjectPicker<T>(Object obj, bool allowSceneObjects, string searchFilter, int controlID) where T : Object { PickerControlId = controlID; }
		public static Object GetObjectPickerObject(){ return PickedObject; }
	}

	public static class Handles {
		public static void BeginGUI(){}
		public static void EndGUI(){}
	}
}

namespace UnityEditorInternal {
	// Placeholder: src imports this namespace but uses nothing in it.
	internal static class Placeholder {}
}

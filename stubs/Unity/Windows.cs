// Stand-in for Unity's UnityEditor EditorWindow, SceneView and HandleUtility: the host drives them like the editor loop, no editor.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor {
	public class EditorWindow : ScriptableObject {
		static readonly List<EditorWindow> open = new List<EditorWindow>();
		static EditorWindow focused;
		Rect pos = new Rect(0f, 0f, 800f, 600f);
		public Rect position { get { return pos; } set { pos = value; Resized(); } }
		// Read by src through reflection; a stand-in window is never docked.
		bool docked { get { return false; } }
		// Set by Repaint(); cleared when the host sends the next Repaint event.
		public bool RepaintRequested { get; private set; }
		public void Repaint(){ RepaintRequested = true; }
		internal virtual void Resized(){}
		internal static void SelectionChanged(){ foreach(EditorWindow w in open.ToArray()) w.Call("OnSelectionChange"); }
		internal virtual void Dispatch(){ Call("OnGUI"); }
		// Returns the open window of type T, or opens one (calling its OnEnable).
		public static T GetWindow<T>() where T : EditorWindow {
			foreach(EditorWindow w in open) if(w is T t) return t;
			T win = (T)Activator.CreateInstance(typeof(T), true);
			open.Add(win);
			win.Call("OnEnable");
			return win;
		}
		// Moves the keyboard focus here: the window that had it gets OnLostFocus, this one OnFocus.
		public void Focus(){
			if(ReferenceEquals(focused, this)) return;
			EditorWindow last = focused;
			focused = this;
			if(last != null) last.Call("OnLostFocus");
			Call("OnFocus");
		}
		// Makes e the current event and runs the window's GUI code; a mouse or key press starts a new undo group.
		public bool SendEvent(Event e){
			if(e.type == EventType.Repaint) RepaintRequested = false;
			if(e.type == EventType.MouseDown || e.type == EventType.KeyDown) Undo.IncrementCurrentGroup();
			Event.current = e;
			bool input = e.type != EventType.Repaint && e.type != EventType.Layout;
			Dispatch();
			// Like the editor, a window repaints after the input it was sent.
			if(input) RepaintRequested = true;
			return e.type == EventType.Used;
		}
		public void Close(){
			Call("OnDisable");
			Call("OnDestroy");
			open.Remove(this);
			if(ReferenceEquals(focused, this)) focused = null;
			if(ReferenceEquals(SceneView.lastActiveSceneView, this)) SceneView.lastActiveSceneView = null;
			DestroyImmediate(this);
		}
	}

	// Its camera starts at (0,0,-10) looking down +z at the origin; its pixel size follows the window's position.
	public class SceneView : EditorWindow {
		public static event Action<SceneView> duringSceneGui;
		public static SceneView lastActiveSceneView { get; internal set; }
		public Camera camera { get; }
		public SceneView(){
			camera = new GameObject("SceneCamera").AddComponent<Camera>();
			camera.transform.position = new Vector3(0f, 0f, -10f);
			Resized();
			lastActiveSceneView = this;
		}
		public static void RepaintAll(){}
		internal override void Resized(){
			if(camera == null) return;
			camera.pixelWidth = (int)position.width;
			camera.pixelHeight = (int)position.height;
		}
		internal override void Dispatch(){ if(duringSceneGui != null) duringSceneGui(this); }
	}

	// Projects through the last active scene view's camera into its GUI pixels (origin top-left, y down).
	public static class HandleUtility {
		public static void AddDefaultControl(int controlId){}
		public static void Repaint(){}
		public static Vector2 WorldToGUIPoint(Vector3 world){
			SceneView view = SceneView.lastActiveSceneView;
			if(view == null) return new Vector2(0f, 0f);
			Camera cam = view.camera;
			Vector3 p = cam.transform.worldToLocalMatrix.MultiplyPoint(world);
			float f = Focal(cam);
			float nx = p.x * f / cam.aspect / p.z, ny = p.y * f / p.z;
			return new Vector2((nx + 1f) * 0.5f * cam.pixelWidth, (1f - ny) * 0.5f * cam.pixelHeight);
		}
		public static Ray GUIPointToWorldRay(Vector2 position){
			SceneView view = SceneView.lastActiveSceneView;
			if(view == null) return new Ray(Vector3.zero, Vector3.forward);
			Camera cam = view.camera;
			float f = Focal(cam);
			float nx = position.x / cam.pixelWidth * 2f - 1f, ny = 1f - position.y / cam.pixelHeight * 2f;
			Vector3 dir = cam.transform.localToWorldMatrix.MultiplyVector(new Vector3(nx * cam.aspect / f, ny / f, 1f));
			return new Ray(cam.transform.position, dir);
		}
		static float Focal(Camera cam){ return 1f / (float)Math.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f); }
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEditor;
using UnityEngine;

namespace UvEditorExample
{
	/// <summary>
	/// Plays the Unity editor's part: meshes from OBJ files, the selection, the scene view, the
	/// editor loop and the GUI events of one event line at a time.
	/// </summary>
	public class EditorHost
	{
		public readonly List<GameObject> Objects = new List<GameObject>();
		public EditorWindow Window;
		public SceneView Scene;
		private Vector2 mouse;
		private Vector2 sceneMouse;
		private readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

		/// <summary>
		/// Loads the OBJ files; those also in imported are held as meshes of imported models.
		/// </summary>
		public EditorHost(IEnumerable<string> objFiles, ICollection<string> imported = null)
		{
			foreach (string file in objFiles) {
				GameObject gameObject = new GameObject(Path.GetFileNameWithoutExtension(file));
				Mesh mesh = LoadObj(file);
				if (imported != null && imported.Contains(file)) {
					// A model's mesh lives under the model file's path, and the editor won't let it be edited.
					string path = "Assets/" + mesh.name + ".obj";
					byte[] model = File.ReadAllBytes(file);
					AssetDatabase.CreateAsset(mesh, path);
					File.WriteAllBytes(path, model);
					mesh.hideFlags = HideFlags.NotEditable;
				}
				// A mesh asset under Assets/ is what the editor lets the tool edit in place.
				else AssetDatabase.CreateAsset(mesh, "Assets/" + mesh.name + ".asset");
				gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
				string png = Path.ChangeExtension(file, ".png");
				if (File.Exists(png)) {
					// A PNG of the OBJ's name is the main texture of the object's one material.
					Material material = new Material(Shader.Find("Standard"));
					if (!material.shader.TexturePropertyNames.Contains("_MainTex")) material.shader.TexturePropertyNames.Add("_MainTex");
					material.SetTexture("_MainTex", loadPng(png));
					gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
				}
				Objects.Add(gameObject);
			}
			Scene = EditorWindow.GetWindow<SceneView>();
			Scene.position = new Rect(0, 0, 800, 600);
			Scene.camera.transform.position = sceneCameraPosition();
			Selection.objects = Objects.ToArray();
			// Opens the tool through its menu item, as the editor's Window menu does.
			MethodInfo menuItem = Assembly.Load("UvEditor").GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.First(m => m.GetCustomAttribute<MenuItem>() != null);
			menuItem.Invoke(null, null);
			Window = (EditorWindow)typeof(EditorWindow).GetMethod("GetWindow").MakeGenericMethod(menuItem.DeclaringType).Invoke(null, null);
			Window.position = new Rect(0, 0, 1000, 700);
			send(Window, EventType.Repaint, mouse, 0, EventModifiers.None);
			Window.Focus();
			Pump(10);
		}

		/// <summary>A PNG file as a texture named after the file; like an asset, one texture a file.</summary>
		private Texture2D loadPng(string file)
		{
			string path = Path.GetFullPath(file);
			if (!textures.TryGetValue(path, out Texture2D texture)) {
				texture = textures[path] = new Texture2D(1, 1);
				texture.name = Path.GetFileNameWithoutExtension(path);
				texture.LoadImage(File.ReadAllBytes(path));
			}
			return texture;
		}

		private Vector3 sceneCameraPosition()
		{
			Vector3 center = Vector3.zero;
			float radius = 1f;
			int count = 0;
			foreach (GameObject o in Objects)
				foreach (Vector3 v in o.GetComponent<MeshFilter>().sharedMesh.vertices) { center = center + v; count++; }
			if (count > 0) center = center / count;
			foreach (GameObject o in Objects)
				foreach (Vector3 v in o.GetComponent<MeshFilter>().sharedMesh.vertices) radius = Math.Max(radius, Vector3.Distance(v, center));
			return center + new Vector3(0, 0, -3f * radius);
		}

		/// <summary>
		/// Reads v, vt and f lines; each distinct position/UV pair of a face corner becomes one
		/// vertex, and polygons are split into triangle fans.
		/// </summary>
		public static Mesh LoadObj(string file)
		{
			List<Vector3> positions = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> vertexUvs = new List<Vector2>();
			List<int> triangles = new List<int>();
			Dictionary<string, int> corners = new Dictionary<string, int>();
			foreach (string raw in File.ReadAllLines(file)) {
				string[] p = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (p.Length == 0) continue;
				if (p[0] == "v") positions.Add(new Vector3(num(p[1]), num(p[2]), num(p[3])));
				else if (p[0] == "vt") uvs.Add(new Vector2(num(p[1]), num(p[2])));
				else if (p[0] == "f") {
					List<int> face = new List<int>();
					for (int i = 1; i < p.Length; i++) {
						if (!corners.TryGetValue(p[i], out int index)) {
							string[] refs = p[i].Split('/');
							index = corners[p[i]] = vertices.Count;
							vertices.Add(positions[objIndex(refs[0], positions.Count)]);
							vertexUvs.Add(refs.Length > 1 && refs[1] != "" ? uvs[objIndex(refs[1], uvs.Count)] : new Vector2(0, 0));
						}
						face.Add(index);
					}
					for (int i = 2; i < face.Count; i++) triangles.AddRange(new[] { face[0], face[i - 1], face[i] });
				}
			}
			Mesh mesh = new Mesh();
			mesh.name = Path.GetFileNameWithoutExtension(file);
			mesh.vertices = vertices.ToArray();
			if (uvs.Count > 0) mesh.uv = vertexUvs.ToArray();
			mesh.subMeshCount = 1;
			mesh.SetTriangles(triangles.ToArray(), 0);
			return mesh;
		}

		private static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		private static int objIndex(string s, int count) { int i = int.Parse(s, CultureInfo.InvariantCulture); return i < 0 ? count + i : i - 1; }

		private static void send(EditorWindow window, EventType type, Vector2 position, int button, EventModifiers modifiers, KeyCode key = KeyCode.None, char character = '\0', Vector2 delta = default(Vector2))
		{
			Event e = new Event();
			e.type = type;
			e.mousePosition = position;
			e.button = button;
			e.modifiers = modifiers;
			e.keyCode = key;
			e.character = character;
			e.delta = delta;
			e.clickCount = type == EventType.MouseDown ? 1 : 0;
			window.SendEvent(e);
		}

		/// <summary>
		/// Runs the editor loop, repainting the window while it asks, for at most the given time;
		/// with untilIdle false it runs the whole time.
		/// </summary>
		public void Pump(double seconds, bool untilIdle = true)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (clock.Elapsed.TotalSeconds < seconds) {
				if (EditorApplication.update != null) EditorApplication.update();
				if (Window != null && Window.RepaintRequested) send(Window, EventType.Repaint, mouse, 0, EventModifiers.None);
				else if (untilIdle) return;
				else System.Threading.Thread.Sleep(5);
			}
		}

		/// <summary>
		/// Runs one event line; see the README for the format. Returns the printout for print.
		/// </summary>
		public string Run(string line)
		{
			string[] p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0 || p[0].StartsWith("#")) return null;
			string output = null;
			switch (p[0]) {
				case "undo": Undo.PerformUndo(); break;
				case "redo": Undo.PerformRedo(); break;
				case "print": output = Print(); break;
				case "wait": Pump(num(p[1]), false); return null;
				case "select": Selection.objects = Objects.Where(o => p.Skip(1).Contains(o.name)).ToArray(); break;
				// Another editor window takes the keyboard focus, or this one gets it back.
				case "blur": Scene.Focus(); break;
				case "focus": Window.Focus(); break;
				case "pick":
					// The object picker hands back the picked texture and tells the window.
					EditorGUIUtility.PickedObject = loadPng(p[1]);
					Event picked = new Event();
					picked.type = EventType.ExecuteCommand;
					picked.commandName = "ObjectSelectorUpdated";
					Window.SendEvent(picked);
					break;
				case "type":
					foreach (char c in line.Substring(line.IndexOf("type") + 4).Trim()) send(Window, EventType.KeyDown, mouse, 0, EventModifiers.None, KeyCode.None, c);
					break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), p[1]);
					EventModifiers keyModifiers = modifiers(p.Skip(2));
					send(Window, EventType.KeyDown, mouse, 0, keyModifiers, key);
					send(Window, EventType.KeyUp, mouse, 0, keyModifiers, key);
					break;
				case "scene":
					mouseEvent(Scene, p.Skip(1).ToArray(), ref sceneMouse);
					break;
				default:
					mouseEvent(Window, p, ref mouse);
					break;
			}
			Pump(2);
			return output;
		}

		private void mouseEvent(EditorWindow window, string[] p, ref Vector2 last)
		{
			EventType type;
			switch (p[0]) {
				case "down": type = EventType.MouseDown; break;
				case "up": type = EventType.MouseUp; break;
				case "drag": type = EventType.MouseDrag; break;
				case "move": type = EventType.MouseMove; break;
				case "wheel": type = EventType.ScrollWheel; break;
				default: throw new ArgumentException("unknown event: " + string.Join(" ", p));
			}
			Vector2 position = new Vector2(num(p[1]), num(p[2]));
			IEnumerable<string> rest = p.Skip(3);
			Vector2 delta = position - last;
			if (type == EventType.ScrollWheel) { delta = new Vector2(0, num(p[3])); rest = p.Skip(4); }
			int button = 0;
			if (rest.Any() && int.TryParse(rest.First(), out int b)) { button = b; rest = rest.Skip(1); }
			last = position;
			send(window, type, position, button, modifiers(rest), KeyCode.None, '\0', delta);
		}

		private static EventModifiers modifiers(IEnumerable<string> words)
		{
			EventModifiers m = EventModifiers.None;
			foreach (string word in words.SelectMany(w => w.Split('+'))) {
				switch (word) {
					case "shift": m |= EventModifiers.Shift; break;
					case "ctrl": m |= EventModifiers.Control; break;
					case "alt": m |= EventModifiers.Alt; break;
					case "cmd": m |= EventModifiers.Command; break;
				}
			}
			return m;
		}

		/// <summary>
		/// Every selected mesh's UV channels, one "u v" a line.
		/// </summary>
		public string Print()
		{
			StringBuilder text = new StringBuilder();
			foreach (GameObject o in Selection.objects.OfType<GameObject>()) {
				Mesh mesh = o.GetComponent<MeshFilter>().sharedMesh;
				text.AppendLine("mesh " + o.name);
				Vector2[][] channels = { mesh.uv, mesh.uv2, mesh.uv3, mesh.uv4 };
				for (int c = 0; c < 4; c++) {
					if (channels[c].Length == 0) continue;
					text.AppendLine("uv" + (c + 1));
					foreach (Vector2 uv in channels[c]) text.AppendLine(uv.x.ToString("0.######", CultureInfo.InvariantCulture) + " " + uv.y.ToString("0.######", CultureInfo.InvariantCulture));
				}
			}
			return text.ToString();
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Widgets;
using Core;
using UnityEditor;
using UnityEngine;
using UvEditorExample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UvEditor.Tests
{
	/// <summary>
	/// Opens the editor window through its menu item on OBJ meshes, as the example host does, and
	/// closes it again. The editor's state is static, so tests run one at a time.
	/// </summary>
	public sealed class Editor : IDisposable
	{
		/// <summary>Two triangles: a square whose UVs fill the lower left quarter.</summary>
		public const string Quad = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 0.5 0\nvt 0.5 0.5\nvt 0 0.5\nf 1/1 2/2 3/3 4/4\n";

		/// <summary>A cube cut into a cross of six squares, each side 0.25.</summary>
		public const string Cube = "v -1 -1 -1\nv 1 -1 -1\nv 1 1 -1\nv -1 1 -1\nv -1 -1 1\nv 1 -1 1\nv 1 1 1\nv -1 1 1\n"
			+ "vt 0.25 0\nvt 0.5 0\nvt 0.5 0.25\nvt 0.25 0.25\nvt 0.5 0.5\nvt 0.25 0.5\nvt 0.5 0.75\nvt 0.25 0.75\nvt 0.5 1\nvt 0.25 1\nvt 0 0.25\nvt 0 0.5\nvt 0.75 0.25\nvt 0.75 0.5\n"
			+ "f 1/1 2/2 3/3 4/4\nf 4/4 3/3 7/5 8/6\nf 8/6 7/5 6/7 5/8\nf 5/8 6/7 2/9 1/10\nf 5/11 1/4 4/6 8/12\nf 2/3 6/13 7/14 3/5\n";

		public readonly EditorHost Host;

		public Editor(params string[] objTexts) : this(objTexts.Select((text, i) => {
			string file = Path.Combine(Path.GetTempPath(), "uvtest" + i + ".obj");
			File.WriteAllText(file, text);
			return file;
		}).ToList(), new string[0]) { }

		private Editor(List<string> files, string[] imported)
		{
			EditorPrefs.DeleteAll();
			Host = new EditorHost(files, imported);
		}

		/// <summary>Opens OBJ files as they lie; those also named in imported as imported models' meshes.</summary>
		public static Editor Files(string[] files, params string[] imported)
		{
			return new Editor(files.ToList(), imported);
		}

		/// <summary>A file of example/samples.</summary>
		public static string Sample(string name)
		{
			return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../example/samples", name));
		}

		public UvEditorView Canvas {
			get { return (UvEditorView)UiElement.Root.GetType().GetField("uvEditor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UiElement.Root); }
		}

		public Mesh Mesh(int index = 0)
		{
			return Host.Objects[index].GetComponent<MeshFilter>().sharedMesh;
		}

		/// <summary>Window pixel of a UV point, the inverse of UvEditorView.ToUvPosition.</summary>
		public string At(float u, float v)
		{
			UvEditorView c = Canvas;
			Rect r = c.GetScreenRect();
			float x = r.x + c.PanOffset.x + c.GetWidth() / 2 - c.Zoom / 2 + u * c.Zoom * c.AspectScale;
			float y = r.y + c.PanOffset.y + c.GetHeight() / 2 + c.Zoom / 2 - v * c.Zoom;
			return x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + y.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The first element of type T in the window's tree, top-most first.</summary>
		public static T Find<T>(UiElement from = null) where T : UiElement
		{
			List<UiElement> children = Children(from ?? UiElement.Root);
			for (int i = children.Count - 1; i >= 0; i--) {
				if (children[i] is T found) return found;
				T deeper = Find<T>(children[i]);
				if (deeper != null) return deeper;
			}
			return null;
		}

		public static T Setting<T>(SettingKey key)
		{
			return EditorSettings.Instance().GetSetting<T>(key);
		}

		public static List<UiElement> Children(UiElement element)
		{
			return (List<UiElement>)typeof(UiElement).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(element);
		}

		/// <summary>A private field of a widget.</summary>
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>Presses and releases the mouse on the middle of an element.</summary>
		public void Click(UiElement element, int button = 0)
		{
			Rect r = element.GetHitRect(true);
			string at = (r.x + r.width / 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + (r.y + r.height / 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
			Run("move " + at, "down " + at + " " + button, "up " + at + " " + button);
		}

		public void Run(params string[] lines)
		{
			foreach (string line in lines) Host.Run(line);
		}

		public void Dispose()
		{
			Host.Window.Close();
			Host.Scene.Close();
		}
	}
}

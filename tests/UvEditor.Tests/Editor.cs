using System;
using System.Collections.Generic;
using System.IO;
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

		public readonly EditorHost Host;

		public Editor(params string[] objTexts)
		{
			EditorPrefs.DeleteAll();
			List<string> files = new List<string>();
			for (int i = 0; i < objTexts.Length; i++) {
				string file = Path.Combine(Path.GetTempPath(), "uvtest" + i + ".obj");
				File.WriteAllText(file, objTexts[i]);
				files.Add(file);
			}
			Host = new EditorHost(files);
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

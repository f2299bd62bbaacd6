/*
 * Smoke tests over the quad: opening it starts a single CommandRunner session, key T sets the UVs
 * to the unit square's corners, and a left drag from UV (0,0) to (0.1,0) moves uv0 to U 0.1.
 */
using Core;
using UnityEngine;
using Xunit;

namespace UvEditor.Tests
{
	public class StartTests
	{
		[Fact]
		public void MenuItemOpensTheSelectedMeshAndAKeyRunsAJob()
		{
			using (Editor editor = new Editor(Editor.Quad)) {
				Assert.Single(CommandRunner.Instance().Sessions);
				editor.Run("key T");
				Assert.Equal(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) }, editor.Mesh().uv);
			}
		}

		[Fact]
		public void ADragMovesTheClickedVertex()
		{
			using (Editor editor = new Editor(Editor.Quad)) {
				editor.Run("down " + editor.At(0, 0), "drag " + editor.At(0.05f, 0), "drag " + editor.At(0.1f, 0), "up " + editor.At(0.1f, 0));
				Assert.Equal(0.1f, editor.Mesh().uv[0].x, 3);
				Assert.Equal(0f, editor.Mesh().uv[0].y);
			}
		}
	}
}

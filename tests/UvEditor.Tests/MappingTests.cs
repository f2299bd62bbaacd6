/*
 * Runs the UV mapping commands end to end: unfold, normalize, pack, flatten, projection and relax.
 * Each test opens the editor on an OBJ text through Editor, sends key, mouse and wait lines, then
 * reads the mesh's UVs back. Three helpers turn those UVs into what the assertions compare: the UV
 * at a 3D position, a bounding rectangle, and the orientation sign of each triangle.
 */
using System.Linq;
using App.Widgets;
using Core;
using UnityEngine;
using Xunit;
using EditorSettings = Core.EditorSettings;

namespace UvEditor.Tests
{
	public class MappingTests
	{
		/// <summary>Two unit squares folded along the edge x = 1, with scrambled UVs.</summary>
		private const string Fold = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 1 0 1\nv 1 1 1\n"
			+ "vt 0.1 0.1\nvt 0.2 0.15\nvt 0.3 0.5\nvt 0.05 0.4\nvt 0.6 0.2\nvt 0.7 0.6\n"
			+ "f 1/1 2/2 3/3 4/4\nf 2/2 5/5 6/6 3/3\n";

		/// <summary>Two unit squares side by side in 3D; the UVs of the first are twice as large.</summary>
		private const string TwoDensities = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 2 0 0\nv 3 0 0\nv 3 1 0\nv 2 1 0\n"
			+ "vt 0 0\nvt 0.5 0\nvt 0.5 0.5\nvt 0 0.5\nvt 0.6 0.6\nvt 0.85 0.6\nvt 0.85 0.85\nvt 0.6 0.85\n"
			+ "f 1/1 2/2 3/3 4/4\nf 5/5 6/6 7/7 8/8\n";

		private static Vector2 uvAt(Mesh mesh, Vector3 position)
		{
			// Takes the first vertex at exactly this position. With no match, IndexOf gives -1 and
			// the indexing throws.
			return mesh.uv[System.Array.IndexOf(mesh.vertices, position)];
		}

		private static Rect bounds(Vector2[] uvs)
		{
			// For QuadUv this gives x 0, y 0, width 0.5, height 0.5. An empty array makes Min
			// throw.
			float xMin = uvs.Min(p => p.x), yMin = uvs.Min(p => p.y);
			return new Rect(xMin, yMin, uvs.Max(p => p.x) - xMin, uvs.Max(p => p.y) - yMin);
		}

		/// <summary>The sign of each triangle's area in UV space; a mirrored island flips it. Unfold,
		/// which lays each face out as it is seen from its front, gives the unmirrored signs.</summary>
		private static int[] windings(Mesh mesh)
		{
			int[] t = mesh.GetTriangles(0);
			Vector2[] uv = mesh.uv;
			// Only submesh 0 is read. The sign is that of the 2D cross product of the two edges
			// from the first corner. For (0,0), (0.5,0), (0.5,0.5) it is 0.5 × 0.5 − 0 × 0 = 0.25,
			// so +1. A degenerate triangle gives 0.
			return Enumerable.Range(0, t.Length / 3).Select(i => {
				Vector2 a = uv[t[3 * i + 1]] - uv[t[3 * i]], b = uv[t[3 * i + 2]] - uv[t[3 * i]];
				return System.Math.Sign(a.x * b.y - a.y * b.x);
			}).ToArray();
		}

		[Fact]
		public void UnfoldLaysTheFoldedStripFlatKeepingItsEdgeLengths()
		{
			using (Editor e = new Editor(Fold)) {
				e.Run("key U", "key Return");
				Mesh m = e.Mesh();
				Vector2 a = uvAt(m, new Vector3(0, 0, 0)), b = uvAt(m, new Vector3(1, 0, 0)), c = uvAt(m, new Vector3(1, 1, 0)), d = uvAt(m, new Vector3(1, 0, 1));
				// Laid flat, a, b and d fall on one line, so a to d spans two sides. The side >
				// 0.1 check rules out a layout collapsed to a point, where all distances would
				// match.
				float side = Vector2.Distance(a, b);
				Assert.True(side > 0.1f);
				Assert.Equal(side, Vector2.Distance(b, c), 3);
				Assert.Equal(side, Vector2.Distance(b, d), 3);
				Assert.Equal(side * 2, Vector2.Distance(a, d), 3);
				Assert.All(m.uv, p => Assert.InRange(p.x, 0f, 1f));
			}
		}

		[Fact]
		public void NormalizeGivesBothIslandsOneDensityAboutTheirOwnCentres()
		{
			using (Editor e = new Editor(TwoDensities)) {
				e.Run("key Y");
				// Before Y the first island is 0.5 wide and the second 0.25. Afterwards they must
				// match in width and keep their centres: 0.25 across for the first, (0.6 + 0.85) /
				// 2 = 0.725 up for the second.
				Rect first = bounds(e.Mesh().uv.Take(4).ToArray()), second = bounds(e.Mesh().uv.Skip(4).ToArray());
				Assert.Equal(first.width, second.width, 4);
				Assert.Equal(0.25f, first.x + first.width / 2, 4);
				Assert.Equal(0.725f, second.y + second.height / 2, 4);
				e.Run("undo");
				Assert.Equal(0.5f, e.Mesh().uv[1].x, 5);
			}
		}

		[Fact]
		public void PackMovesOverlappingIslandsApartInsideTheSquare()
		{
			// The replacement gives the second island exactly the first island's UVs, so the two
			// overlap completely before packing.
			string overlapping = TwoDensities.Replace("vt 0.6 0.6\nvt 0.85 0.6\nvt 0.85 0.85\nvt 0.6 0.85", "vt 0 0\nvt 0.5 0\nvt 0.5 0.5\nvt 0 0.5");
			using (Editor e = new Editor(overlapping)) {
				e.Run("key P");
				Assert.IsType<MeshEditor.Dialogs.MarginSpacingDialog>(DialogWindow.Current);
				e.Run("key Return");
				Rect first = bounds(e.Mesh().uv.Take(4).ToArray()), second = bounds(e.Mesh().uv.Skip(4).ToArray());
				// The boxes must be apart on at least one axis.
				Assert.True(first.x + first.width <= second.x || second.x + second.width <= first.x || first.y + first.height <= second.y || second.y + second.height <= first.y);
				Assert.All(e.Mesh().uv, p => { Assert.InRange(p.x, 0f, 1f); Assert.InRange(p.y, 0f, 1f); });
			}
		}

		[Fact]
		public void FlattenCutsTheCubeIntoSixSquareIslands()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				e.Run("key F");
				// The top-most button of the dialog that F opens runs the flatten.
				e.Click(Editor.Find<IconButton>(DialogWindow.Current));
				Mesh m = e.Mesh();
				// Six faces of four corners each give 24 vertices. Each triangle of a square
				// island is right-angled and isosceles, with its long side √2 times the short
				// ones.
				Assert.Equal(24, m.vertexCount);
				int[] t = m.GetTriangles(0);
				for (int i = 0; i < t.Length; i += 3) {
					float ab = Vector2.Distance(m.uv[t[i]], m.uv[t[i + 1]]), bc = Vector2.Distance(m.uv[t[i + 1]], m.uv[t[i + 2]]), ca = Vector2.Distance(m.uv[t[i + 2]], m.uv[t[i]]);
					float[] sides = new[] { ab, bc, ca }.OrderBy(s => s).ToArray();
					Assert.Equal(sides[0], sides[1], 3);
					Assert.Equal(sides[0] * Mathf.Sqrt(2), sides[2], 3);
				}
			}
		}

		[Fact]
		public void FlattenLeavesTheIslandsUnmirrored()
		{
			using (Editor e = new Editor(Editor.Quad)) {
				e.Run("key U", "key Return");
				// The unfold supplies the reference signs that the flatten must keep.
				int[] unfolded = windings(e.Mesh());
				e.Run("key F");
				e.Click(Editor.Find<IconButton>(DialogWindow.Current));
				Assert.Equal(unfolded, windings(e.Mesh()));
			}
		}

		[Fact]
		public void BoxProjectionLeavesEveryFaceUnmirrored()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				e.Run("key U", "key Return");
				int[] unfolded = windings(e.Mesh());
				// One projection setting is changed before N and Return project the cube.
				EditorSettings.Instance().SetSetting(SettingKey.Value84, ToolGroup.Value3);
				e.Run("key N", "key Return");
				Assert.Equal(unfolded, windings(e.Mesh()));
			}
		}

		[Fact]
		public void ProjectionWithoutNormalizeFitsTheUvsIntoTheSquare()
		{
			using (Editor e = new Editor(Editor.Cube)) {
				EditorSettings.Instance().SetSetting(SettingKey.Value87, false);
				EditorSettings.Instance().SetSetting(SettingKey.Value89, false);
				e.Run("key N", "key Return");
				Rect r = bounds(e.Mesh().uv);
				Assert.Equal(0f, r.x, 4);
				Assert.Equal(0f, r.y, 4);
				Assert.Equal(1f, Mathf.Max(r.width, r.height), 4);
			}
		}

		[Fact]
		public void ProjectionMapsAPlaneSideOnToItsShape()
		{
			using (Editor e = new Editor("v 0 0 0\nv 0 0 2\nv 0 1 2\nv 0 1 0\nvt 0 0\nvt 0.1 0\nvt 0.1 0.1\nvt 0 0.1\nf 1/1 2/2 3/3 4/4\n")) {
				e.Run("key N", "key Return");
				Rect r = bounds(e.Mesh().uv);
				// The quad lies in the plane x = 0, 2 long in z and 1 in y, so a faithful
				// projection has a 2 to 1 box.
				Assert.Equal(2f, Mathf.Max(r.width, r.height) / Mathf.Min(r.width, r.height), 3);
			}
		}

		[Fact]
		public void RelaxRunsUntilStoppedAndUndoesInOneStep()
		{
			using (Editor e = new Editor(Fold)) {
				Vector2[] before = e.Mesh().uv;
				// H and Return start the relax, which must still run after 0.2 seconds. The second
				// Return stops it, and one undo must restore every UV.
				e.Run("key H", "key Return", "wait 0.2");
				Assert.True(CommandRunner.Instance().IsSimulating());
				e.Run("key Return", "wait 0.1");
				Assert.False(CommandRunner.Instance().IsSimulating());
				Assert.NotEqual(before, e.Mesh().uv);
				e.Run("undo");
				Assert.Equal(before, e.Mesh().uv);
			}
		}
	}
}

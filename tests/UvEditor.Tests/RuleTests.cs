/*
 * Checks the geometry helpers on small hand-built inputs whose answers can be worked by hand: a
 * convex hull, a minimum-area rectangle, a rectangle packer, a line-plane intersection, an easing
 * curve and a smallest enclosing sphere.
 */
using System.Collections.Generic;
using System.Linq;
using App.Widgets;
using Core;
using UnityEngine;
using Xunit;

namespace UvEditor.Tests
{
	/// <summary>The geometry rules that packing and flatten mapping rest on.</summary>
	public class RuleTests
	{
		/// <summary>
		/// Reads the arguments as x,y pairs and gives each control point its own empty vertex list,
		/// so (0,0, 2,0) yields two points.
		/// </summary>
		private static List<ControlPoint> points(params float[] xy)
		{
			List<ControlPoint> list = new List<ControlPoint>();
			for (int i = 0; i < xy.Length; i += 2) {
				List<Vertex2> vertices = new List<Vertex2>();
				list.Add(new ControlPoint(ref vertices, new Vector2(xy[i], xy[i + 1])));
			}
			return list;
		}

		[Fact]
		public void ConvexHullKeepsTheCornersAndDropsInnerAndCollinearPoints()
		{
			// A 2x2 square plus its centre (1,1) and the edge midpoint (1,0). The result is sorted
			// because only the set of corners is checked, not the hull's order.
			List<ControlPoint> hull = ConvexHull.ComputeHull(points(0, 0, 2, 0, 2, 2, 0, 2, 1, 1, 1, 0));
			Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 2), new Vector2(2, 0), new Vector2(2, 2) }, hull.Select(p => p.Position).OrderBy(p => p.x).ThenBy(p => p.y));
		}

		[Fact]
		public void MinAreaRectTurnsWithATiltedSquare()
		{
			Rect rect;
			float angle;
			// The diamond's sides are √2 long, so the tightest rectangle has area 2 at 45°. Taking
			// the absolute angle modulo 90 accepts either sign or a quarter turn.
			MinAreaRectFinder.FindMinAreaRect(ConvexHull.ComputeHull(points(1, 0, 2, 1, 1, 2, 0, 1)), out rect, out angle);
			Assert.Equal(2f, rect.width * rect.height, 3);
			Assert.Equal(45f, Mathf.Abs(angle) % 90, 2);
		}

		[Fact]
		public void MaxRectPackerPlacesIslandsApartInsideTheBin()
		{
			List<PackItem> items = new List<PackItem>();
			foreach (float size in new[] { 0.6f, 0.5f, 0.3f, 0.3f }) {
				PackItem item = new PackItem(points(0, 0, size, 0, size, size, 0, size));
				item.width = item.height = size;
				items.Add(item);
			}
			MaxRectPacker packer = new MaxRectPacker();
			// Pack yields as it works, so it is stepped to its end before ApplyPlacement scales
			// the result into the unit square.
			IEnumerator<float> run = packer.Pack(0, 0.3f, 0.6f, items, 0.02f, 0.02f, false);
			while (run.MoveNext()) { }
			packer.ApplyPlacement(1f / packer.GetBinSize());
			List<Rect> placed = items.Select(i => new Rect(i.uvPoints.Min(p => p.PosX), i.uvPoints.Min(p => p.PosY), i.uvPoints.Max(p => p.PosX) - i.uvPoints.Min(p => p.PosX), i.uvPoints.Max(p => p.PosY) - i.uvPoints.Min(p => p.PosY))).ToList();
			foreach (Rect a in placed) {
				Assert.InRange(a.x, 0f, 1f);
				Assert.InRange(a.y + a.height, 0f, 1.0001f);
				foreach (Rect b in placed.Where(r => !r.Equals(a)))
					Assert.True(a.x + a.width <= b.x || b.x + b.width <= a.x || a.y + a.height <= b.y || b.y + b.height <= a.y);
			}
		}

		[Fact]
		public void ALineMeetsAPlaneOnItWhateverTheLengthOfItsDirection()
		{
			Vector3 hit;
			// The direction (1,0,2) is not unit length: from z=-5 the line reaches z=0 after 2.5
			// steps, which puts x at 2.5.
			Assert.True(VectorMath.IntersectLineWithPlane(out hit, new Vector3(0, 0, -5), new Vector3(1, 0, 2), Vector3.forward, Vector3.zero));
			Assert.Equal(new Vector3(2.5f, 0, 0), hit);
		}

		[Fact]
		public void TheQuadraticEaseRunsFromStartToEnd()
		{
			Assert.Equal(10f, UvEditing.Easing.EaseInOutQuad(10, 20, 0));
			Assert.Equal(20f, UvEditing.Easing.EaseInOutQuad(10, 20, 1));
		}

		[Fact]
		public void WelzlSolverFindsTheSmallestEnclosingSphere()
		{
			WelzlSolver solver = new WelzlSolver();
			// Four points lie 2 from (1,2,3) along the axes, and the fifth lies inside the sphere.
			solver.Solve(new List<Vector3> { new Vector3(3, 2, 3), new Vector3(-1, 2, 3), new Vector3(1, 4, 3), new Vector3(1, 2, 5), new Vector3(1, 2.5f, 3.5f) });
			Assert.Equal(2f, solver.GetRadius(), 4);
			Assert.Equal(0f, Vector3.Distance(new Vector3(1, 2, 3), solver.GetCenter()), 4);
			// For this obtuse triangle the answer is the sphere on its two far points, centred at
			// (2,0,0) with radius 2. The triangle's circumcircle would have radius 2.5.
			solver.Solve(new List<Vector3> { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(2, 1, 0) });
			Assert.Equal(2f, solver.GetRadius(), 4);
		}
	}
}

/*
 * Provides selection, picking, snapping and topology queries over control points, matching the
 * edge helpers in SegmentMath, which calls GetVerticesBounds. Picking either compares the 2D
 * Position/PosX/PosY values using a Vector4 (x and y the position, z the threshold scale, w the
 * horizontal scale) or projects each point's first vertex into scene view GUI space. Flag filters
 * keep points sharing any bit with the mask. The edge, face and connectivity queries walk each
 * point's Edges and Neighbours lists. findObject flood-fills triangles that share a corner and
 * collects their corner control points.
 */
using System.Collections.Generic;
using App.Widgets;
using UnityEditor;
using UnityEngine;
using UvEditing;

namespace Core {
	public class VertexPicking {

		/// <summary>
		/// Keeps points whose Flags share a bit with dontFlag, in reverse input order.
		/// </summary>
		public static List<ControlPoint> FilterVerticesByFlags(List<ControlPoint> points, LayoutOptions dontFlag) {
			List<ControlPoint> touchedPoints = new List<ControlPoint>();
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				if ((point.Flags & dontFlag) > 0) {
					touchedPoints.Add(point);
				}
			}
			return touchedPoints;
		}

		public static List<ControlPoint> FilterVerticesInBounds(List<ControlPoint> points, Rect rect, LayoutOptions dontFlag) {
			List<ControlPoint> touchedPoints = new List<ControlPoint>();
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				// Combines the flag test with rect.Contains on the point's Position.
				if ((point.Flags & dontFlag) > 0 && rect.Contains(point.Position)) {
					touchedPoints.Add(point);
				}
			}
			return touchedPoints;
		}

		public static List<ControlPoint> FilterVerticesInScreenRect(GameObject obj, SceneView sceneView, List<ControlPoint> points, Rect rect, LayoutOptions dontFlag) {
			Matrix4x4 trns = obj.transform.localToWorldMatrix;
			List<ControlPoint> touchedPoints = new List<ControlPoint>();
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				if ((point.Flags & dontFlag) > 0) {
					// Uses the first vertex's local position, moved to world space and then to GUI
					// coordinates. rect must therefore be in GUI space, and each point needs at
					// least one vertex.
					Vector3 p = trns.MultiplyPoint(point.Vertices[0].Position);
					Vector2 s = HandleUtility.WorldToGUIPoint(p);
					if (rect.Contains(s)) {
						touchedPoints.Add(point);
					}
				}
			}
			return touchedPoints;
		}

		/// <summary>
		/// Collects the control points reached through each input point's Vertices via their Point
		/// link. An input point can itself appear in the result when it is reached from another
		/// input point.
		/// </summary>
		public static List<ControlPoint> GetAdjacentVertices(List<ControlPoint> points) {
			List<ControlPoint> result = new List<ControlPoint>();
			HashSet<ControlPoint> found = new HashSet<ControlPoint>();
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				for (int j=point.Vertices.Count-1; j>=0; j--) {
					ControlPoint neighbour = point.Vertices[j].Point;
					// The vertices at the point's position lead back to the point itself, which is
					// skipped. Bits 1 and 2 of Flags decide eligibility. The found set keeps each
					// neighbour once.
					if (neighbour != point && ((int)neighbour.Flags & 3) > 0 && found.Add(neighbour)) {
						result.Add(neighbour);
					}
				}
			}
			return result;
		}

		public static ControlPoint FindNearestVertex(List<ControlPoint> points, Vector4 pos) {
			return FindNearestVertexWithin(points, pos, 32.0f);
		}

		/// <summary>
		/// Returns the first point, scanning from the end, within squared distance blur * pos.z
		/// with x scaled by pos.w; this is not necessarily the closest. Example: pos (10,0,1,1) and
		/// point (13,4) give 9 + 16 = 25 &lt; 32, a hit. With pos.w 2 the x gap becomes 6, and 36 +
		/// 16 = 52 misses.
		/// </summary>
		public static ControlPoint FindNearestVertexWithin(List<ControlPoint> points, Vector4 pos, float blur) {
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				float dx = pos.x * pos.w - point.Position.x * pos.w;
				float dy = pos.y - point.Position.y;
				if (dx * dx + dy * dy < blur * pos.z) {
					return point;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs the same test with the fixed threshold 32, limited to points sharing a bit with
		/// dontFlag.
		/// </summary>
		public static ControlPoint FindNearestFlaggedVertex(List<ControlPoint> points, Vector4 pos, LayoutOptions dontFlag) {
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				if ((point.Flags & dontFlag) > 0) {
					float dx = pos.x * pos.w - point.Position.x * pos.w;
					float dy = pos.y - point.Position.y;
					if (dx * dx + dy * dy < 32.0f * pos.z) {
						return point;
					}
				}
			}
			return null;
		}

		// hit判定。世界座標系からスクリーン座標系に変換してから比較する。
		public static ControlPoint FindVertexUnderCursor(GameObject obj, SceneView sceneView, List<ControlPoint> points, Vector2 pos, LayoutOptions dontFlag) {
			// Looks at flagged points whose projected GUI position is within squared distance 32
			// of pos. Among those, it returns the one nearest the scene camera in world space, so
			// the front point wins where several overlap. Returns null when none is close.
			Vector3 cameraPos = sceneView.camera.transform.position;
			Matrix4x4 trns = obj.transform.localToWorldMatrix;
			float distance = float.MaxValue;
			ControlPoint result = null;
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				if ((point.Flags & dontFlag) > 0) {
					Vector3 p = trns.MultiplyPoint(point.Vertices[0].Position);
					Vector2 s = HandleUtility.WorldToGUIPoint(p);
					if ((pos - s).sqrMagnitude < 32) {
						float tmp = (cameraPos - p).sqrMagnitude;
						if (tmp < distance) {
							distance = tmp;
							result = point;
						}
					}
				}
			}
			return result;
		}

		public static Rect? GetVerticesBounds(List<ControlPoint> points) {
			// x and y track the minima. After the loop, the stored maxima are turned into extents.
			// Example: points (1,5) and (3,2) give x 1, y 2 and maxima 3 and 5, so width 2 and
			// height 3. An empty list returns null, and a single point gives a zero-size rect.
			Rect? result = null;
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				if (!result.HasValue) {
					result = new Rect(point.PosX, point.PosY, point.PosX, point.PosY);
				} else {
					// width, height には一旦最大値を入れておく
					Rect rect = result.Value;
					if (rect.x > point.PosX) rect.x = point.PosX;
					if (rect.y > point.PosY) rect.y = point.PosY;
					if (rect.width < point.PosX) rect.width = point.PosX;
					if (rect.height < point.PosY) rect.height = point.PosY;
					result = rect;
				}
			}
			if (result.HasValue) {
				Rect rect = result.Value;
				rect.width -= rect.x;
				rect.height -= rect.y;
				result = rect;
			}
			return result;
		}

		/// <summary>
		/// Unlike the edge version, maxDistance here holds a squared distance. A point is taken
		/// when its unscaled squared distance to pos is below both 64 * pos.z and maxDistance,
		/// which is then lowered to it. Example: pos (0,0,1) and point (3,4) give 25, so the offset
		/// returned is (3,4). Returns null when nothing qualifies.
		/// </summary>
		public static Vector2? GetSnapOffsetToVertex(List<ControlPoint> points, Vector4 pos, ref float maxDistance) {
			ControlPoint nearest = null;
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				float dx = pos.x - point.Position.x;
				float dy = pos.y - point.Position.y;
				float sqrDistance = dx * dx + dy * dy;
				if (sqrDistance < 64 * pos.z && sqrDistance < maxDistance) {
					maxDistance = sqrDistance;
					nearest = point;
				}
			}
			if (nearest == null) return null;
			return new Vector2(nearest.PosX - pos.x, nearest.PosY - pos.y);
		}

		// 両端とも対象の点に含まれる線
		public static List<Edge> GetVertexEdges(List<ControlPoint> points) {
			// Keeps the edges, found through each point's Edges list, whose Start and End are both
			// in the input. The found set stops an edge reached from both of its ends from being
			// added twice.
			HashSet<ControlPoint> ht = new HashSet<ControlPoint>(points);
			HashSet<Edge> found = new HashSet<Edge>();
			List<Edge> lines = new List<Edge>();
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				for (int j=point.Edges.Count-1; j>=0; j--) {
					Edge line = point.Edges[j];
					if (ht.Contains(line.Start) && ht.Contains(line.End) && found.Add(line)) {
						lines.Add(line);
					}
				}
			}
			return lines;
		}

		// ３頂点とも対象の点に含まれる三角形
		public static List<Triangle> GetVertexFaces(List<ControlPoint> points) {
			// Follows the same pattern over each point's Neighbours triangles, requiring all three
			// corners to be in the input.
			HashSet<ControlPoint> ht = new HashSet<ControlPoint>(points);
			HashSet<Triangle> found = new HashSet<Triangle>();
			List<Triangle> triangles = new List<Triangle>();
			for (int i=points.Count-1; i>=0; i--) {
				ControlPoint point = points[i];
				for (int j=point.Neighbours.Count-1; j>=0; j--) {
					Triangle triangle = point.Neighbours[j];
					if (ht.Contains(triangle.Corner0) && ht.Contains(triangle.Corner1) && ht.Contains(triangle.Corner2) && found.Add(triangle)) {
						triangles.Add(triangle);
					}
				}
			}
			return triangles;
		}

		// 対象の点に接する三角形
		public static List<Triangle> GetFacesOfVertices(List<ControlPoint> points) {
			// Returns every triangle in any input point's Neighbours, each once.
			List<Triangle> triangles = new List<Triangle>();
			HashSet<Triangle> found = new HashSet<Triangle>();
			for (int i=points.Count-1; i>=0; i--) {
				List<Triangle> pointTriangles = points[i].Neighbours;
				for (int j=pointTriangles.Count-1; j>=0; j--) {
					Triangle triangle = pointTriangles[j];
					if (found.Add(triangle)) triangles.Add(triangle);
				}
			}
			return triangles;
		}

		// つながっている全ての点
		public static List<ControlPoint> GetConnectedVertices(List<ControlPoint> points) {
			// Runs a flood fill seeded from the triangles around the input points. The shared
			// hashTriangles keeps regions from being walked twice, and every reached corner point
			// goes into one list.
			List<Triangle> triangles = GetFacesOfVertices(points);
			HashSet<Triangle> hashTriangles = new HashSet<Triangle>();
			List<ControlPoint> result = new List<ControlPoint>();
			for (int i=triangles.Count-1; i>=0; i--) {
				Triangle triangle = triangles[i];
				if (!hashTriangles.Contains(triangle)) {
					HashSet<ControlPoint> hashPoints = new HashSet<ControlPoint>();
					List<Triangle> targetTriangles = new List<Triangle>();
					targetTriangles.Add(triangle);
					findObject(targetTriangles, ref hashTriangles, ref result, ref hashPoints);
				}
			}
			return result;
		}

		// つながっている点のまとまりごとのリスト
		public static List<List<ControlPoint>> GetConnectedVertexGroups(List<ControlPoint> points) {
			// Builds one group per corner-connected region, each starting from a seed triangle not
			// yet visited.
			List<Triangle> triangles = GetFacesOfVertices(points);
			HashSet<Triangle> hashTriangles = new HashSet<Triangle>();
			List<List<ControlPoint>> groups = new List<List<ControlPoint>>();
			for (int i=triangles.Count-1; i>=0; i--) {
				Triangle triangle = triangles[i];
				if (!hashTriangles.Contains(triangle)) {
					List<ControlPoint> group = new List<ControlPoint>();
					HashSet<ControlPoint> hashPoints = new HashSet<ControlPoint>();
					List<Triangle> targetTriangles = new List<Triangle>();
					targetTriangles.Add(triangle);
					findObject(targetTriangles, ref hashTriangles, ref group, ref hashPoints);
					groups.Add(group);
				}
			}
			return groups;
		}

		/// <summary>
		/// In each call, every new triangle adds its unseen corners and queues all triangles around
		/// those corners. The recursion goes one ring per level and stops once a ring adds no new
		/// triangle.
		/// </summary>
		private static void findObject(List<Triangle> targetTriangles, ref HashSet<Triangle> hashTriangles, ref List<ControlPoint> points, ref HashSet<ControlPoint> hashPoints) {
			List<Triangle> nextTriangles = new List<Triangle>();
			for (int i=targetTriangles.Count-1; i>=0; i--) {
				Triangle triangle = targetTriangles[i];
				if (hashTriangles.Add(triangle)) {
					if (hashPoints.Add(triangle.Corner0)) points.Add(triangle.Corner0);
					if (hashPoints.Add(triangle.Corner1)) points.Add(triangle.Corner1);
					if (hashPoints.Add(triangle.Corner2)) points.Add(triangle.Corner2);
					nextTriangles.AddRange(triangle.Corner0.Neighbours);
					nextTriangles.AddRange(triangle.Corner1.Neighbours);
					nextTriangles.AddRange(triangle.Corner2.Neighbours);
				}
			}
			if (nextTriangles.Count > 0) findObject(nextTriangles, ref hashTriangles, ref points, ref hashPoints);
		}
	}
}

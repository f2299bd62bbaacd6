/*
 * Hit testing, filtering, snapping and topology queries over mesh edges, measured either on the
 * control points' 2D PosX/PosY values or on their first vertex projected into scene view GUI
 * space. The three segment functions clamp a point's projection onto a segment and feed the
 * picking and snapping methods. Those methods take a Vector4 whose x and y are the position, z
 * scales the threshold and w scales the horizontal axis. Flag filters keep any edge sharing a bit
 * with the given mask. The face and connectivity queries walk Edge.Triangles and each corner's
 * Neighbours, and findObject flood-fills triangles that share a corner. Every loop scans its input
 * from the end, so filtered results come in reversed input order and first-hit searches favour
 * later elements.
 */
using System.Collections.Generic;
using App.Widgets;
using UnityEditor;
using UnityEngine;
using UvEditing;
using Math = System.Math;

namespace Core {
	public class SegmentMath {

		//===============================================================
		#region lineStrip - 直線上の最近傍点を求める
		//===============================================================
		/// <summary>
		/// lineから見た点pointの距離
		/// </summary>
		/// <param name="point"></param>
		/// <param name="lineStart"></param>
		/// <param name="lineEnd"></param>
		/// <returns></returns>
		public static float DistanceToSegment(float pointX, float pointY,
		                                      float lineStartX, float lineStartY,
		                                      float lineEndX, float lineEndY) {
			// Projects the point onto the segment as a fraction u of its length and clamps it to
			// the ends. Example: start (0,0), end (4,0), point (2,3): sqrMag is 16 and u = 8/16 =
			// 0.5, so the nearest point is (2,0) and the result is 3.
			Vector2 lineStart = new Vector2(lineStartX, lineStartY);
			Vector2 lineEnd = new Vector2(lineEndX, lineEndY); 
			Vector2 point = new Vector2(pointX, pointY);

			float sqrMag = Vector2.SqrMagnitude(lineStart - lineEnd); 
			// A zero-length segment would divide by zero below, so it is treated as the single
			// point lineStart.
			if (sqrMag ==0) return Vector2.Distance(point, lineStart); 
			
			// 直線上に垂線を降ろした時の距離の割合
			float u = Vector2.Dot(point - lineStart, lineEnd - lineStart) / sqrMag; 
			// u below 0 or above 1 means the foot of the perpendicular lies beyond an end, so that
			// end is nearest. For point (-3,4) on the example segment, u is -0.75 and the result
			// is 5.
			if (u < 0) return Vector2.Distance(point, lineStart); 
			if (u > 1) return Vector2.Distance(point, lineEnd); 
			
			// 最近傍点
			Vector2 near = lineStart + u * (lineEnd - lineStart);

			return Vector2.Distance(point, near);
		}

		/// <summary>
		/// lineから見た点pointの２乗距離
		/// </summary>
		/// <param name="point"></param>
		/// <param name="lineStart"></param>
		/// <param name="lineEnd"></param>
		/// <returns></returns>
		public static float SquaredDistanceToSegment(float pointX, float pointY,
		                                            float lineStartX, float lineStartY,
		                                            float lineEndX, float lineEndY) {
			// Uses the same clamped projection as DistanceToSegment but returns the squared
			// length, skipping the square root; the picking callers compare it with squared
			// thresholds.
			Vector2 lineStart = new Vector2(lineStartX, lineStartY);
			Vector2 lineEnd = new Vector2(lineEndX, lineEndY); 
			Vector2 point = new Vector2(pointX, pointY);

			float sqrMag = Vector2.SqrMagnitude(lineStart - lineEnd); 
			if (sqrMag ==0) return Vector2.SqrMagnitude(point - lineStart); 
			
			// 直線上に垂線を降ろした時の距離の割合
			float u = Vector2.Dot(point - lineStart, lineEnd - lineStart) / sqrMag; 
			if (u < 0) return Vector2.SqrMagnitude(point - lineStart); 
			if (u > 1) return Vector2.SqrMagnitude(point - lineEnd); 
			
			// 最近傍点
			Vector2 near = lineStart + u * (lineEnd - lineStart);

			return Vector2.SqrMagnitude(point - near);
		}
		
		/// <summary>
		/// lineから見た点pointの最近傍点
		/// </summary>
		/// <param name="point"></param>
		/// <param name="lineStart"></param>
		/// <param name="lineEnd"></param>
		/// <returns></returns>
		public static Vector2 ClosestPointOnSegment(float pointX, float pointY,
		                                    float lineStartX, float lineStartY,
		                                    float lineEndX, float lineEndY
		                                    ) {
			Vector2 lineStart = new Vector2(lineStartX, lineStartY);
			Vector2 lineEnd = new Vector2(lineEndX, lineEndY); 
			Vector2 point = new Vector2(pointX, pointY);
			
			float sqrMag = Vector2.SqrMagnitude(lineStart - lineEnd); 
			// Returns the clamped nearest point itself. A zero-length segment yields lineStart,
			// and u outside 0..1 yields the end it passed.
			if (sqrMag ==0) return lineStart; 
			
			// 直線上に垂線を降ろした時の距離の割合
			float u = Vector2.Dot(point - lineStart, lineEnd - lineStart) / sqrMag; 
			if (u < 0) return lineStart; 
			if (u > 1) return lineEnd; 
			
			// 最近傍点
			return lineStart + u * (lineEnd - lineStart);
		}
		#endregion

		/// <summary>
		/// Keeps each edge whose Flags share at least one bit with dontFlag; the result lists them
		/// in reverse input order.
		/// </summary>
		public static List<Edge> FilterEdgesByFlags(List<Edge> lines, LayoutOptions dontFlag) {
			List<Edge> touchedLines = new List<Edge>();
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				// otherだったらスキップ
				if ((line.Flags & dontFlag) > 0) { 
					touchedLines.Add(line);
				}
			}
			return touchedLines;
		}

		/// <summary>
		/// Applies the same flag test, then keeps only the edges that
		/// GeometryUtility.LineIntersectsRect accepts for their 2D endpoint positions against rect.
		/// </summary>
		public static List<Edge> FilterEdgesInBounds(List<Edge> lines, Rect rect, LayoutOptions dontFlag) {
			List<Edge> touchedLines = new List<Edge>();
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				// otherだったらスキップ
				if ((line.Flags & dontFlag) > 0) { 
					if (GeometryUtility.LineIntersectsRect(rect, line.Start.Position, line.End.Position)) {
						touchedLines.Add(line);
					}
				}
			}
			return touchedLines;
		}

		public static List<Edge> FilterEdgesInScreenRect(GameObject obj, SceneView sceneView, List<Edge> lines, Rect rect, LayoutOptions dontFlag) {
			// Endpoints come from the first vertex of each control point, moved from the object's
			// local space to world space and then to GUI coordinates. rect must therefore be in
			// GUI space, and each control point needs at least one vertex.
			Matrix4x4 trns = obj.transform.localToWorldMatrix;
			List<Edge> touchedLines = new List<Edge>();
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				// otherだったらスキップ
				if ((line.Flags & dontFlag) > 0) { 
					Vector3 p1 = trns.MultiplyPoint(line.Start.Vertices[0].Position);
					Vector3 p2 = trns.MultiplyPoint(line.End.Vertices[0].Position);
					// HandleUtility.WorldToGUIPoint projects through the camera of the current
					// handle context, so the results only make sense when called during scene view
					// GUI handling.
					Vector2 s1 = HandleUtility.WorldToGUIPoint(p1); 
					Vector2 s2 = HandleUtility.WorldToGUIPoint(p2);

					if (GeometryUtility.LineIntersectsRect(rect, s1, s2)) {
						touchedLines.Add(line);
					}
				}
			}
			return touchedLines;
		}

		/// <summary>
		/// Finds other edges lying on top of the given ones. For each input edge it visits every
		/// vertex at its Start control point, then every edge of that vertex's control point. It
		/// keeps the Value3-flagged edges whose first-vertex endpoint positions match the input
		/// edge.
		/// </summary>
		public static List<Edge> FindAdjacentEdges(List<Edge> lines) {

			List<Edge> result = new List<Edge>();					// 結果
			HashSet<Edge> include = new HashSet<Edge>();	// 既に見つけたエッジ

			// 選択したエッジでループ
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				
				// エッジの頂点でループ
				List<Vertex2> localPos = line.Start.Vertices;
				for (int j=localPos.Count-1; j>=0; j--) {
					List<Edge> inLine = localPos[j].Point.Edges;
					
					// 反対側の線でループ
					for (int k=inLine.Count-1; k>=0; k--) {
						Edge line2 = inLine[k];
						
						// Skips edges without the Value3 bit, edges already collected, and the
						// input edge itself, so each match appears once in the result.
						if ((line2.Flags & LayoutOptions.Value3) == 0 || include.Contains(line2) || line2 == line) { continue; }
						
						// 同じ座標の線を見つけてしまった
						if ((line.Start.Vertices[0].Position == line2.Start.Vertices[0].Position &&
						     line.End.Vertices[0].Position == line2.End.Vertices[0].Position) ||
						    (line.Start.Vertices[0].Position == line2.End.Vertices[0].Position &&
						     line.End.Vertices[0].Position == line2.Start.Vertices[0].Position)) {
							result.Add(line2);
							include.Add(line2);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the default threshold of 32 for the squared, scaled distance.
		/// </summary>
		public static Edge FindNearestEdge(List<Edge> lines, Vector4 pos) {
			return FindNearestEdgeWithin(lines, pos, 32.0f);
		}

		/// <summary>
		/// Returns the first edge found while scanning from the end whose squared distance is below
		/// blur * pos.z, which is not necessarily the closest. The x coordinates of pos and of both
		/// ends are multiplied by pos.w first. Example: pos (0,0,1,1), edge (3,-1)-(3,1), blur 32:
		/// 9 &lt; 32 is a hit; with pos.w = 2 the x gap is 6, and 36 misses. Returns null when no
		/// edge qualifies.
		/// </summary>
		public static Edge FindNearestEdgeWithin(List<Edge> lines, Vector4 pos, float blur) {
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				// ２乗距離を求める
				if (SquaredDistanceToSegment(pos.x * pos.w, pos.y, line.Start.PosX * pos.w, line.Start.PosY, line.End.PosX * pos.w, line.End.PosY) < blur * pos.z) {
					// 当たり、線を返す。
					return line;
				}
			}
			return null;
		}

		public static Edge FindNearestFlaggedEdge(List<Edge> lines, Vector4 pos, LayoutOptions dontFlag) {
			return FindNearestFlaggedEdgeWithin(lines, pos, dontFlag, 32.0f);
		}

		/// <summary>
		/// Runs the same test as FindNearestEdgeWithin, limited to edges sharing a bit with
		/// dontFlag.
		/// </summary>
		public static Edge FindNearestFlaggedEdgeWithin(List<Edge> lines, Vector4 pos, LayoutOptions dontFlag, float blur) {
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				// otherだったらスキップする。
				if ((line.Flags & dontFlag) > 0) {
					// ２乗距離を求める 
					if (SquaredDistanceToSegment(pos.x * pos.w, pos.y, line.Start.PosX * pos.w, line.Start.PosY, line.End.PosX * pos.w, line.End.PosY) < blur * pos.z) {
						// 当たり、線を返す。
						return line;
					}
				}
			}
			return null;
		}

		// hit判定。世界座標系からスクリーン座標系に変換してから比較する。
		public static Edge FindEdgeUnderCursor(GameObject obj, SceneView sceneView, List<Edge> lines, Vector2 pos, LayoutOptions dontFlag) {
			// Looks at flagged edges whose projected GUI segment lies within squared distance 32
			// (about 5.7 GUI units) of pos. Among those, it picks the one whose world-space
			// midpoint is closest to the scene camera, so the front edge wins where edges overlap
			// on screen. Returns null if no edge is near.
			Vector3 cameraPos = sceneView.camera.transform.position; 
			Matrix4x4 trns = obj.transform.localToWorldMatrix;
			float distance = float.MaxValue;
			Edge result = null;
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				// otherだったらスキップする。
				if ((line.Flags & dontFlag) > 0) {
					Vector3 p1 = trns.MultiplyPoint(line.Start.Vertices[0].Position);
					Vector3 p2 = trns.MultiplyPoint(line.End.Vertices[0].Position);
					Vector2 s1 = HandleUtility.WorldToGUIPoint(p1); 
					Vector2 s2 = HandleUtility.WorldToGUIPoint(p2);

					// 32以下だったら当たり判定
					if (SquaredDistanceToSegment(pos.x, pos.y, s1.x, s1.y, s2.x, s2.y) < 32) {
						// 真ん中の座標を当たり判定に使う
						float tmp = ((cameraPos - (p1 + p2) /2).sqrMagnitude); 
						if (tmp < distance) {
							distance = tmp;
							result = line;
						}
					}
				}
			}

			return result;
		}

		#region swimBound
		/// <summary>
		/// Returns the bounds of the distinct endpoints' 2D positions, or null for an empty list.
		/// </summary>
		public static Rect? GetEdgesBounds(List<Edge> lines) {
			return VertexPicking.GetVerticesBounds(GetEdgeVertices(lines));
		}
		#endregion

		/// <summary>
		/// Only edges whose own flags and both endpoints' flags equal exactly Value1 are
		/// considered. maxDistance is both the starting limit and an output: it ends up holding the
		/// plain, not squared, distance of the chosen edge. Because it is passed by ref, that value
		/// carries over between calls.
		/// </summary>
		public static Vector2? GetSnapOffsetToEdge(List<Edge> lines, Vector4 pos, ref float maxDistance) {
			//最短距離の線。
			Edge shortest = null;
			
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				
				if (line.Flags != LayoutOptions.Value1) { continue; }
				if (line.Start.Flags != LayoutOptions.Value1) { continue; }
				if (line.End.Flags != LayoutOptions.Value1) { continue; }
				
				// ポイントに対する本物の距離を求める
				float tmp = DistanceToSegment(pos.x, pos.y, line.Start.PosX, line.Start.PosY, line.End.PosX, line.End.PosY);
				// An edge must also be within squared distance 64 * pos.z (distance below 8 when
				// pos.z is 1) and closer than the current maxDistance.
				if (tmp * tmp < 64 * pos.z) {
					if (maxDistance > tmp) {
						maxDistance = tmp;
						shortest = line;
					}
				}
			}
			
			// 当たり、線を返す。
			if (shortest == null) return null;
			// The result is the offset to add to pos to land on the chosen edge. Example: pos
			// (0,0,1), edge (2,-1)-(2,1): distance 2 and 4 < 64, nearest point (2,0), offset
			// (2,0).
			Vector2 near = SegmentMath.ClosestPointOnSegment(pos.x, pos.y, shortest.Start.PosX, shortest.Start.PosY, shortest.End.PosX, shortest.End.PosY);
			return new Vector2(near.x - pos.x, near.y - pos.y);
		}

		/// <summary>
		/// Collects each distinct Start and End control point once; the set drops points shared by
		/// several edges.
		/// </summary>
		public static List<ControlPoint> GetEdgeVertices(List<Edge> lines) {
			HashSet<ControlPoint> ht = new HashSet<ControlPoint>();
			List<ControlPoint> uniquePoints = new List<ControlPoint>();
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				if (ht.Add(line.Start)) uniquePoints.Add(line.Start);
				if (ht.Add(line.End)) uniquePoints.Add(line.End);
			}
			return uniquePoints;
		}

		// ３辺とも対象の線に含まれる三角形
		public static List<Triangle> GetEdgeFaces(List<Edge> lines) {
			// Candidate triangles come from the input edges' Triangles lists. A triangle is kept
			// only when all three of its edges are in the input set. The found set stops a
			// triangle reached from several of its edges from being added twice.
			HashSet<Edge> ht = new HashSet<Edge>(lines);
			HashSet<Triangle> found = new HashSet<Triangle>();
			List<Triangle> triangles = new List<Triangle>();
			for (int i=lines.Count-1; i>=0; i--) {
				Edge line = lines[i];
				for (int j=line.Triangles.Count-1; j>=0; j--) {
					Triangle triangle = line.Triangles[j];
					if (ht.Contains(triangle.Edge0) && ht.Contains(triangle.Edge1) && ht.Contains(triangle.Edge2) && found.Add(triangle)) {
						triangles.Add(triangle);
					}
				}
			}
			return triangles;
		}

		// 対象の線に接する三角形
		public static List<Triangle> GetFacesOfEdges(List<Edge> lines) {
			// Returns every triangle attached to any input edge, each once.
			List<Triangle> triangles = new List<Triangle>();
			HashSet<Triangle> found = new HashSet<Triangle>();
			for (int i=lines.Count-1; i>=0; i--) {
				List<Triangle> lineTriangles = lines[i].Triangles;
				for (int j=lineTriangles.Count-1; j>=0; j--) {
					Triangle triangle = lineTriangles[j];
					if (found.Add(triangle)) triangles.Add(triangle);
				}
			}
			return triangles;
		}

		// つながっている全ての線
		public static List<Edge> GetConnectedEdges(List<Edge> lines) {
			// Seeds a flood fill from each triangle touching the input edges. hashTriangles is
			// shared across seeds, so a region already reached from an earlier seed is not walked
			// again, and the edges of all regions accumulate in one list.
			List<Triangle> triangles = GetFacesOfEdges(lines);
			HashSet<Triangle> hashTriangles = new HashSet<Triangle>();
			List<Edge> result = new List<Edge>();
			for (int i=triangles.Count-1; i>=0; i--) {
				Triangle triangle = triangles[i];
				if (!hashTriangles.Contains(triangle)) {
					HashSet<Edge> hashLines = new HashSet<Edge>();
					List<Triangle> targetTriangles = new List<Triangle>();
					targetTriangles.Add(triangle);
					findObject(targetTriangles, ref hashTriangles, ref result, ref hashLines);
				}
			}
			return result;
		}

		// つながっている線のまとまりごとのリスト
		public static List<List<Edge>> GetConnectedEdgeGroups(List<Edge> lines) {
			// Works like GetConnectedEdges, but each seed not yet visited starts a new list,
			// giving one list of edges per corner-connected region.
			List<Triangle> triangles = GetFacesOfEdges(lines);
			List<List<Edge>> groups = new List<List<Edge>>();
			HashSet<Triangle> hashTriangles = new HashSet<Triangle>();
			for (int i=triangles.Count-1; i>=0; i--) {
				Triangle triangle = triangles[i];
				if (!hashTriangles.Contains(triangle)) {
					List<Edge> group = new List<Edge>();
					HashSet<Edge> hashLines = new HashSet<Edge>();
					List<Triangle> targetTriangles = new List<Triangle>();
					targetTriangles.Add(triangle);
					findObject(targetTriangles, ref hashTriangles, ref group, ref hashLines);
					groups.Add(group);
				}
			}
			return groups;
		}

		/// <summary>
		/// Handles one ring of triangles per call. Each triangle not yet in hashTriangles adds its
		/// three edges (once each via hashLines) and queues every triangle around its three
		/// corners. The function then recurses on the queue; visited triangles in the queue are
		/// dropped by the Add check. The walk stops once a ring adds nothing new, with one
		/// recursion level per ring.
		/// </summary>
		private static void findObject(List<Triangle> targetTriangles, ref HashSet<Triangle> hashTriangles, ref List<Edge> lines, ref HashSet<Edge> hashLines) {
			List<Triangle> nextTriangles = new List<Triangle>();
			for (int i=targetTriangles.Count-1; i>=0; i--) {
				Triangle triangle = targetTriangles[i];
				if (hashTriangles.Add(triangle)) {
					if (hashLines.Add(triangle.Edge0)) lines.Add(triangle.Edge0);
					if (hashLines.Add(triangle.Edge1)) lines.Add(triangle.Edge1);
					if (hashLines.Add(triangle.Edge2)) lines.Add(triangle.Edge2);
					nextTriangles.AddRange(triangle.Corner0.Neighbours);
					nextTriangles.AddRange(triangle.Corner1.Neighbours);
					nextTriangles.AddRange(triangle.Corner2.Neighbours);
				}
			}
			if (nextTriangles.Count > 0) findObject(nextTriangles, ref hashTriangles, ref lines, ref hashLines);
		}
	}
}

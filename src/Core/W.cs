/*
 * Holds geometry helpers and triangle-selection queries for a UV editor. Triangles are filtered by
 * shared Flags bits and tested against rectangles and points. This happens either in UV space,
 * using ControlPoint positions, or in Scene view GUI space, using the first vertex of each corner.
 * Other helpers turn triangle sets into unique corners and edges. The grouping methods flood-fill
 * through ControlPoint.Neighbours. Most loops run from the end of the list, so results come out in
 * reverse input order, and picks return the latest matching triangle. SelectableBase gives
 * Triangle, Edge and ControlPoint their shared Flags.
 */
using System.Collections.Generic;
using App.Widgets;
using Core;
using UvEditing;
using UnityEditor;
using UnityEngine;


namespace Core { 
	public class GeometryUtility{
		/// <summary>
		/// The smallest rect that holds both.
		/// </summary>
		public static Rect Encompass(Rect rect,Rect other){
			// Both maxima are taken before x and y move, so width and height span the union.
			// Example: (0,0,2,2) and (1,-1,3,1) give xMax 4, yMax 2, y -1, and the result
			// (0,-1,4,3).
			float xMax = Mathf.Max(rect.xMax, other.xMax), yMax = Mathf.Max(rect.yMax, other.yMax);
			if(rect.x > other.x) rect.x = other.x;
			if(rect.y > other.y) rect.y = other.y;
			rect.width = xMax - rect.x;
			rect.height = yMax - rect.y;
			return rect;
		}
		
		public static bool LineIntersectsRect(Rect rect,Vector2 start,Vector2 end){
			Vector2 delta = end - start;
			Vector2 max = Vector2.Max(start,end);
			Vector2 min = Vector2.Min(start,end);
			// Near-vertical and near-horizontal segments are handled on their own, so the slope
			// division below never divides by a tiny delta.x.
			if(Mathf.Abs(delta.x) < 1e-06f){
				return rect.xMin <= min.x && rect.xMax >= max.x && rect.yMax >= min.y && rect.yMin <= max.y;
			}else if(Mathf.Abs(delta.y) < 1e-06f){
				return rect.yMin <= min.y && rect.yMax >= max.y && rect.xMax >= min.x && rect.xMin <= max.x;
			}else{
				// yFirst is always the line's lower y across the rect's width, and ySecond the
				// higher. Each is clamped to the segment's y range; then the interval must be
				// non-empty and strictly overlap the rect's y range. Example: rect (0,0,10,10) and
				// segment (-5,-5) to (5,5): low 0, high 5, so the result is true. A segment that
				// only touches yMin gives false.
				var slope = (end.y - start.y)/(end.x - start.x);
				var intercept =	start.y - slope * start.x;
				var yFirst =	slope * (slope > 0f ? rect.xMin : rect.xMax ) + intercept;
				var ySecond =	slope * (slope >0f ? rect.xMax : rect.xMin ) + intercept;
				var low = (yFirst >= min.y) ? yFirst : min.y;
				var high = (ySecond <= max.y) ? ySecond : max.y;
				return low <= high && ! (high <= rect.yMin) && ! (low >= rect.yMax);
			}
		}		
	}

	public class TriangleSelection{	
		public static bool PointInTriangle(float x,float y,float x0,float y0,float x1,float y1,float x2,float y2){
			// Signed area, so the barycentric test below works for either winding. A zero-area
			// triangle never contains a point.
			var area =	0.5f * (-y1 * x2 + y0 * (-x1 + x2) + x0 * (y1 - y2) + x1 * y2);
			if(area == 0f){
				return false;
				
			}else{
				
				var s = 0.5f / area * (y0 * x2 - x0 * y2 + (y2 - y0) * x + (x0 - x2) * y);
				var t = 0.5f / area * (x0 * y1 - y0 * x1 + (y0 - y1) * x + (x1 - x0) * y);
				// Strict inequalities: points exactly on an edge or at a corner count as outside.
				return s > 0 && t > 0 && (1 - s - t) > 0; 				
			}

		}
		/// <summary>
		/// Heron's formula on the three side lengths.
		/// </summary>
		public static float TriangleArea(Vector3 a,Vector3 b,Vector3 c){
			var ab = Vector3.Distance(a,b);
			var bc = Vector3.Distance(b,c);
			var ca = Vector3.Distance(c,a);
			var s = 0.5f * (ab + bc + ca);
			return Mathf.Sqrt(s * (s - ab)* (s - bc) *(s - ca));
		}
		public static List<Triangle> FilterByFlags(List<Triangle> triangles,LayoutOptions flags){
			var result = new List<Triangle>();
			for(int i = triangles.Count-1;i >= 0;i--){
				var triangle = triangles[i];
				// A triangle passes if it shares at least one bit with flags.
				if((triangle.Flags & flags) > 0){
					result.Add(triangle);
 				}
			}
			return result;		
		}
		public static List<Triangle> FilterByRect(List<Triangle> triangles,Rect rect,LayoutOptions flags){
			var result = new List<Triangle>();
			for(int i = triangles.Count-1;i >= 0;i--){
				var triangle = triangles[i];
				if((triangle.Flags & flags) > 0){
					// The triangle is chosen when any of its three UV edges passes
					// LineIntersectsRect.
					if(GeometryUtility.LineIntersectsRect(rect,triangle.Corner0.Position,triangle.Corner1.Position) || GeometryUtility.LineIntersectsRect(rect,triangle.Corner1.Position,triangle.Corner2.Position) || GeometryUtility.LineIntersectsRect(rect,triangle.Corner2.Position,triangle.Corner0.Position)){
						result.Add(triangle);
					}
				}
			}
			return result;			
		}
		
		public static List<Triangle> FilterByScreenRect(GameObject target,SceneView sceneView,List<Triangle> triangles,Rect rect,LayoutOptions flags){		
			var matrix = target.transform.localToWorldMatrix;
			var result = new List<Triangle>();
			for(int i=triangles.Count-1;i>=0;i--){
				var triangle = triangles[i];
				if((triangle.Flags & flags) > 0){
					// Each corner's 3D position comes from its first vertex, so every corner needs
					// at least one entry in Vertices.
					var world0 = matrix.MultiplyPoint(triangle.Corner0.Vertices[0].Position);
					var world1 = matrix.MultiplyPoint(triangle.Corner1.Vertices[0].Position);
					var world2 = matrix.MultiplyPoint(triangle.Corner2.Vertices[0].Position);
					var gui0 = HandleUtility.WorldToGUIPoint(world0);
					var gui1 = HandleUtility.WorldToGUIPoint(world1);
					var gui2 = HandleUtility.WorldToGUIPoint(world2);
					if(GeometryUtility.LineIntersectsRect(rect,gui0,gui1) || GeometryUtility.LineIntersectsRect(rect,gui1,gui2) || GeometryUtility.LineIntersectsRect(rect,gui2,gui0)){
						result.Add(triangle);
					}
				}				
			}		
			return result;
		}
		//translate triangles to edges
		
		public static List<Edge> GetEdgesOutside(List<Triangle> triangles){
			var selected = new HashSet<Triangle>(triangles);
			var adjacent = SegmentMath.FindAdjacentEdges(GetUniqueEdges(triangles));
			var result = new List<Edge>();
			for(int i=adjacent.Count-1;i>=0;i--){
				var edge = adjacent[i];
				var edgeTriangles = edge.Triangles;
				var touches = false;
				for(int j=edgeTriangles.Count-1;j >= 0;j--){
					if(selected.Contains(edgeTriangles[j])){
						touches = true;
						break;
					}
				}
				if(!touches) result.Add(edge);
			}		
			return result;
		}
		
		public static Triangle PickTriangle(List<Triangle> triangles,Vector4 point){
			for(int i = triangles.Count-1;i >=0;i --){
				var triangle = 	triangles[i];
				// Both the point's x and every corner's x are multiplied by point.w. With w of 0,
				// every triangle has zero area, so nothing is picked and null is returned.
				if(PointInTriangle(point.x * point.w,point.y,triangle.Corner0.PosX * point.w,triangle.Corner0.PosY,triangle.Corner1.PosX * point.w,triangle.Corner1.PosY,triangle.Corner2.PosX * point.w,triangle.Corner2.PosY)){
					return triangle;
				}
			}
			return null;
		}
		
		public static Triangle PickTriangleByFlags(List<Triangle> triangles,Vector4 point,LayoutOptions flags){
			for(int i = triangles.Count-1;i >=0;i --){
				var triangle = 	triangles[i];
				if((triangle.Flags & flags) > 0){
					if(PointInTriangle(point.x * point.w,point.y,triangle.Corner0.PosX * point.w,triangle.Corner0.PosY,triangle.Corner1.PosX * point.w,triangle.Corner1.PosY,triangle.Corner2.PosX * point.w,triangle.Corner2.PosY)){
						return triangle;
					}
				}
			}
			return null;
		}
		
		//find closest triangle from raycast point.
		public static Triangle PickTriangleAtPoint(GameObject target,SceneView sceneView,List<Triangle> triangles,Vector2 mousePosition,LayoutOptions flags){		
			var cameraPosition = sceneView.camera.transform.position;
			var matrix = target.transform.localToWorldMatrix;
			float nearest = float.MaxValue;
			Triangle result=null;
			for(int i=triangles.Count-1;i>=0;i--){
				var triangle = triangles[i];
				if((triangle.Flags & flags) > 0){					
					var world0 = matrix.MultiplyPoint(triangle.Corner0.Vertices[0].Position);
					var world1 = matrix.MultiplyPoint(triangle.Corner1.Vertices[0].Position);
					var world2 = matrix.MultiplyPoint(triangle.Corner2.Vertices[0].Position);
					var gui0 = HandleUtility.WorldToGUIPoint(world0);
					var gui1 = HandleUtility.WorldToGUIPoint(world1);
					var gui2 = HandleUtility.WorldToGUIPoint(world2);
					// Shoelace-style sum of the GUI-space corners; a positive value is treated as
					// a back face and skipped before any ray work.
					var winding = (gui1.x - gui0.x) * (gui1.y + gui0.y) + (gui2.x - gui1.x) * (gui2.y +gui1.y) +(gui0.x-gui2.x)*(gui0.y+gui2.y);
					if(winding>0){//back face
						continue;
					}
					if(PointInTriangle(mousePosition.x,mousePosition.y,gui0.x,gui0.y,gui1.x,gui1.y,gui2.x,gui2.y)){
						var normal = VectorMath.ComputeTriangleNormal(world0,world1,world2,true);
						var ray = HandleUtility.GUIPointToWorldRay(mousePosition);
						Vector3 hit;
						// When the mouse ray meets the triangle's plane, the hit closest to the
						// camera wins. Squared distance is compared, which keeps the order without
						// a square root.
						if(VectorMath.IntersectLineWithPlane(out hit,ray.origin,ray.direction,normal,world0)){
							var distance = (cameraPosition - hit).sqrMagnitude;
							if(distance < nearest){
								nearest = distance;
								result = triangle;
							}
						}
					}
				}				
			}	
			return result;
		}
		
		public static Rect? GetBounds(List<Triangle> triangles){
			// Bounds cover the unique corner points of the triangles.
			return VertexPicking.GetVerticesBounds(GetUniquePoints(triangles));
		}
		
		//translate triangles to vertices
		public static List<ControlPoint> GetUniquePoints(List<Triangle> triangles){
			var result = new List<ControlPoint>();
			var seen = new HashSet<ControlPoint>();
			for(int i=triangles.Count-1;i>=0;i--){
				var triangle = triangles[i];
				// HashSet.Add returns false for a point already seen, so each corner appears once,
				// in order of first appearance.
				if(seen.Add(triangle.Corner0)) result.Add(triangle.Corner0);
				if(seen.Add(triangle.Corner1)) result.Add(triangle.Corner1);
				if(seen.Add(triangle.Corner2)) result.Add(triangle.Corner2);
			}		
			return result;
		}	
		
		//translate triangles to edges
		public static List<Edge> GetUniqueEdges(List<Triangle> triangles){
			var result = new List<Edge>();
			var seen = new HashSet<Edge>();
			for(int i=triangles.Count-1;i>=0;i--){//triangles
				var triangle = triangles[i];
				if(seen.Add(triangle.Edge0)) result.Add(triangle.Edge0);
				if(seen.Add(triangle.Edge1)) result.Add(triangle.Edge1);
				if(seen.Add(triangle.Edge2)) result.Add(triangle.Edge2);
			}		
			return result;
		}


		/// <summary>
		/// Flood-fills from every source triangle through triangles that share a corner. It returns
		/// one flat list that can include triangles not in source.
		/// </summary>
		public static List<Triangle> GetConnectedTriangles(List<Triangle> source){
			List<Triangle> triangles = new List<Triangle>();
			HashSet<Triangle> hashTriangles = new HashSet<Triangle>();
			for(int i=source.Count - 1;i>=0;i--){
				var triangle = source[i];
				if(!hashTriangles.Contains(triangle)){
					var list = new List<Triangle>();
					list.Add(triangle);
					findObject(list, ref hashTriangles, ref triangles);
				}
			}
			return triangles;
		}
		/// <summary>
		/// Same flood fill, but each seed not yet reached starts a new group, so groups never share
		/// a triangle.
		/// </summary>
		public static List<List<Triangle>> GetConnectedGroups(List<Triangle> source){
			List<List<Triangle>> objects = new List<List<Triangle>>();
			HashSet<Triangle> hashTriangles = new HashSet<Triangle>();
			for(int i=source.Count - 1;i>=0;i--){
				Triangle triangle = source[i];
				if(!hashTriangles.Contains(triangle)){
					List<Triangle> triangles = new List<Triangle>();
					List<Triangle> list = new List<Triangle>();
					list.Add(triangle);
					findObject(list, ref hashTriangles, ref triangles);
					objects.Add(triangles);
				}
			}
			return objects;
		}
		/// <summary>
		/// Processes one wave of candidates and then recurses on all neighbours gathered from the
		/// new ones. The shared hashTriangles set stops a triangle from being added or expanded
		/// twice, even when neighbour lists repeat it. Recursion depth equals the number of waves.
		/// </summary>
		static void findObject(List<Triangle> targetTriangles, ref HashSet<Triangle> hashTriangles, ref List<Triangle> triangles){
			var list = new List<Triangle>();
			for(int i=targetTriangles.Count - 1;i>=0;i--){
				var triangle = targetTriangles[i];
				if(hashTriangles.Add(triangle)){
					triangles.Add(triangle);
					list.AddRange(triangle.Corner0.Neighbours);
					list.AddRange(triangle.Corner1.Neighbours);
					list.AddRange(triangle.Corner2.Neighbours);
				}
			}
			if(list.Count > 0) findObject(list, ref hashTriangles, ref triangles);
		}




		/// <summary>
		/// Unlike GetConnectedGroups, only triangles in source join a group, so two parts that
		/// connect only through outside triangles form separate groups.
		/// </summary>
		public static List<List<Triangle>> GetSeparateGroups(List<Triangle> source){
			List<List<Triangle>> objects = new List<List<Triangle>>();
			HashSet<Triangle> hashTriangles = new HashSet<Triangle>();
			HashSet<Triangle> activeTriangles = new HashSet<Triangle>(source);
			for(int i=source.Count - 1;i>=0;i--){
				Triangle triangle = source[i];
				if(!hashTriangles.Contains(triangle)){
					List<Triangle> triangles = new List<Triangle>();
					List<Triangle> list = new List<Triangle>();
					list.Add(triangle);
					findSeparateObject(list, ref hashTriangles, ref triangles,ref activeTriangles);
					objects.Add(triangles);
				}
			}
			return objects;
		}
		static void findSeparateObject(List<Triangle> targetTriangles, ref HashSet<Triangle> hashTriangles, ref List<Triangle> triangles,ref HashSet<Triangle> activeTriangles){
			var list = new List<Triangle>();
			for(int i=targetTriangles.Count - 1;i>=0;i--){
				var triangle = targetTriangles[i];
				// An outside triangle is still marked visited, but it is neither added nor
				// expanded.
				if(hashTriangles.Add(triangle) && activeTriangles.Contains(triangle)){
					triangles.Add(triangle);
					list.AddRange(triangle.Corner0.Neighbours);
					list.AddRange(triangle.Corner1.Neighbours);
					list.AddRange(triangle.Corner2.Neighbours);
				}
			}
			if(list.Count > 0) findSeparateObject(list, ref hashTriangles, ref triangles,ref activeTriangles);
		}
	}
	
	public class SelectableBase{
		/// <summary>
		/// Every selectable starts with LayoutOptions.Value1; filters test this field with a
		/// bitwise AND.
		/// </summary>
		public LayoutOptions Flags = LayoutOptions.Value1;
	}
	
}

namespace UvEditing{
	public class Edge : SelectableBase{
		public static int EdgeCount = 0;
		public int Index;
		public ControlPoint Start;
		public List<Triangle> Triangles = new List<Triangle>();
		public ControlPoint End;
		/// <summary>
		/// Index comes from the static EdgeCount, which rises by one for each edge; Triangles
		/// starts empty.
		/// </summary>
		public Edge(ControlPoint start,ControlPoint end){
			Index = EdgeCount;
			EdgeCount++;
			Start = start;
			End = end;
		}

		public ControlPoint GetPoint(int index){
			// 0 gives Start; any other index gives End.
			return index == 0 ? Start : End;
		}
	}
}

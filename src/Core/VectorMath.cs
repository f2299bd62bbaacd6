/*
 * Provides 3D vector helpers: a triangle normal computed in double precision, signed angles about
 * an axis in 3D and in 2D, rotation of a point about a pivot, and a line–plane intersection. The
 * functions are independent; GetFaceNormal only passes a triangle's vertex positions to
 * ComputeTriangleNormal.
 */
using App.Widgets;
using UnityEngine;

namespace Core {
	// ３：３Ｄ
	public class VectorMath {
		
		//===============================================================
		#region GetBaNormal - Ba三角形の法線を求める
		//===============================================================
		public static Vector3 ComputeTriangleNormal(Vector3 V1, Vector3 V2, Vector3 V3, bool normalize) {

			// Computes the cross product (V2 - V1) x (V3 - V1). Example: V1 at the origin, V2
			// (1,0,0) and V3 (0,1,0) give (0,0,1). Left unnormalized, its length is twice the
			// triangle's area.
			double X1 = (double)V2.x - V1.x;
			double Y1 = (double)V2.y - V1.y;
			double Z1 = (double)V2.z - V1.z;
			double X2 = (double)V3.x - V1.x;
			double Y2 = (double)V3.y - V1.y;
			double Z2 = (double)V3.z - V1.z;
			double X3 = Y1 * Z2 - Z1 * Y2;
			double Y3 = Z1 * X2 - X1 * Z2;
			double Z3 = X1 * Y2 - Y1 * X2; 
			
			if (normalize) {
				double N = System.Math.Sqrt(X3 * X3 + Y3 * Y3 + Z3 * Z3);
				// A degenerate triangle, whose cross product has near-zero length, returns the
				// zero vector instead of dividing by almost nothing.
				if (N < 1.000000013351432e-10) { return Vector3.zero; }
				X3 /= N;
				Y3 /= N;
				Z3 /= N;
			}
			return new Vector3((float)X3, (float)Y3, (float)Z3);
		}

		public static Vector3 GetFaceNormal(Triangle triangle) {
			return ComputeTriangleNormal(triangle.Vertex0.Position, triangle.Vertex1.Position, triangle.Vertex2.Position, true);
		}
		#endregion

		#region GetRotateDegree
		// 回転量の計算
		public static float SignedAngle(Vector3 ba1, Vector3 ba2, Vector3 axis) {
			// atan2 of the cross product's component along axis over the dot product gives degrees
			// in -180..180, positive when turning from ba1 to ba2 follows axis. Example: (1,0,0)
			// to (0,1,0) about (0,0,1) is 90.
			return Mathf.Atan2(Vector3.Dot(axis, Vector3.Cross(ba1, ba2)), Vector3.Dot(ba1, ba2)) *  Mathf.Rad2Deg; 
		}
		
		public static float SignedAngle2D(Vector2 vec1, Vector2 vec2) {
			float dot = Vector2.Dot(vec1,vec2);
			float cross = vec1.x * vec2.y - vec1.y * vec2.x;
			return Mathf.Atan2(cross,dot)*Mathf.Rad2Deg;
		}
		#endregion

		// 軸周りに点を回転させる
		public static Vector3 RotatePointAroundAxis(Vector3 point, Vector3 pivot, Vector3 axis, float angle) {
			Quaternion rotation = Quaternion.AngleAxis(angle, axis);
			Vector3 offset = point - pivot;
			offset = rotation * offset;
			point = pivot + offset;
			return point;
		}
		
		//===============================================================
		#region pointOnPlane - 任意の平面上にある座標を求める
		//===============================================================

		public static bool IntersectLineWithPlane(out Vector3 pos, Vector3 mkr1, Vector3 mkr2, Vector3 plnNormal, Vector3 plnPoint) {
			// dot2 uses mkr2 as the line direction, not as a second point. pos is mkr1 plus the
			// direction times l/m, whatever the direction's length.
			float dot = Vector3.Dot(plnPoint - mkr1, plnNormal);         // l 
			float dot2 = Vector3.Dot(mkr2, plnNormal);         // m 
			// An exactly zero dot2 means the direction is parallel to the plane; pos is then set
			// to zero and false is returned.
			if (dot2 != 0) {
				pos = mkr1 + mkr2 * dot/dot2; 
				return true;
			}else {
				pos = Vector3.zero;
				return false;
			}
		}
		#endregion
	}
}

// Stand-in for Unity's UnityEngine math and data structs (vectors, rotations, matrices, rects, colours, Mathf): plain values, no engine.
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : new Vector2(0f, 0f); } }
		public void Normalize(){ this = normalized; }
		public void Set(float newX, float newY){ x = newX; y = newY; }
		public float SqrMagnitude(){ return x * x + y * y; }
		public static float SqrMagnitude(Vector2 a){ return a.x * a.x + a.y * a.y; }
		public static float Dot(Vector2 lhs, Vector2 rhs){ return lhs.x * rhs.x + lhs.y * rhs.y; }
		public static float Distance(Vector2 a, Vector2 b){ return (a - b).magnitude; }
		public static float Angle(Vector2 from, Vector2 to){ return Vector3.Angle(from, to); }
		public static Vector2 Min(Vector2 lhs, Vector2 rhs){ return new Vector2(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y)); }
		public static Vector2 Max(Vector2 lhs, Vector2 rhs){ return new Vector2(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y)); }
		public static Vector2 operator +(Vector2 a, Vector2 b){ return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b){ return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a){ return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d){ return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a){ return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d){ return new Vector2(a.x / d, a.y / d); }
		/// <summary>
		/// Exact comparison in this stub, unlike Unity, whose == counts two vectors as equal when
		/// the squared length of their difference is below 1e-10.
		/// </summary>
		public static bool operator ==(Vector2 lhs, Vector2 rhs){ return lhs.x == rhs.x && lhs.y == rhs.y; }
		public static bool operator !=(Vector2 lhs, Vector2 rhs){ return !(lhs == rhs); }
		public static implicit operator Vector2(Vector3 v){ return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v){ return new Vector3(v.x, v.y, 0f); }
		public override bool Equals(object o){ return o is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
		public override int GetHashCode(){ return HashCode.Combine(x, y); }
		public override string ToString(){ return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Dot(Vector3 lhs, Vector3 rhs){ return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z; }
		public static Vector3 Cross(Vector3 lhs, Vector3 rhs){ return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x); }
		public static float Distance(Vector3 a, Vector3 b){ return (a - b).magnitude; }
		public static float Angle(Vector3 from, Vector3 to){
			double d = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			if(d < 1e-15) return 0f;
			return (float)(Math.Acos(Math.Clamp(Dot(from, to) / d, -1.0, 1.0)) * (180.0 / Math.PI));
		}
		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a){ return new Vector3(-a.x, -a.y, -a.z); }
		/// <summary>
		/// Only vector times number exists here, while Unity also defines the number-first form, so
		/// 2f * v does not compile against this stub.
		/// </summary>
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d){ return new Vector3(a.x / d, a.y / d, a.z / d); }
		/// <summary>
		/// Exact here, as for Vector2, where Unity's operator accepts a squared difference below
		/// 1e-10.
		/// </summary>
		public static bool operator ==(Vector3 lhs, Vector3 rhs){ return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z; }
		public static bool operator !=(Vector3 lhs, Vector3 rhs){ return !(lhs == rhs); }
		public override bool Equals(object o){ return o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
		public override int GetHashCode(){ return HashCode.Combine(x, y, z); }
		public override string ToString(){ return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }
		/// <summary>
		/// Exact here, while Unity counts a squared difference below 1e-10 as equal.
		/// </summary>
		public static bool operator ==(Vector4 lhs, Vector4 rhs){ return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z && lhs.w == rhs.w; }
		public static bool operator !=(Vector4 lhs, Vector4 rhs){ return !(lhs == rhs); }
		public static implicit operator Vector2(Vector4 v){ return new Vector2(v.x, v.y); }
		public static implicit operator Vector4(Vector2 v){ return new Vector4(v.x, v.y, 0f, 0f); }
		public static implicit operator Vector4(Vector3 v){ return new Vector4(v.x, v.y, v.z, 0f); }
		public override bool Equals(object o){ return o is Vector4 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w); }
		public override int GetHashCode(){ return HashCode.Combine(x, y, z, w); }
		public override string ToString(){ return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w); }
	}

	/// <summary>
	/// Unity's Quaternion also offers Euler, Inverse, Slerp and an approximate ==. Here rotations
	/// come only from AngleAxis, FromToRotation, LookRotation, products and the eulerAngles setter,
	/// and q1 == q2 does not compile.
	/// </summary>
	public struct Quaternion {
		/// <summary>
		/// The components and the four-number constructor are internal here, though public in
		/// Unity, so code outside this assembly can neither build a quaternion from numbers nor
		/// read its parts.
		/// </summary>
		internal float x, y, z, w;
		internal Quaternion(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }
		public static Quaternion AngleAxis(float angle, Vector3 axis){
			Vector3 n = axis.normalized;
			if(n == Vector3.zero) return identity;
			double h = angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection){
			Vector3 a = fromDirection.normalized, b = toDirection.normalized;
			float d = Vector3.Dot(a, b);
			if(d < -0.999999f){
				Vector3 axis = Vector3.Cross(a, Vector3.right);
				if(axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(a, Vector3.up);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return new Quaternion(c.x, c.y, c.z, 1f + d).Normalized();
		}
		/// <summary>
		/// Unity makes upwards optional with Vector3.up as its default and logs a message for a
		/// zero forward. Here both arguments are required, and a zero forward silently gives
		/// identity.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards){
			Vector3 f = forward.normalized;
			if(f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if(r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromMatrix(r.x, u.x, f.x, r.y, u.y, f.y, r.z, u.z, f.z);
		}
		public Vector3 eulerAngles {
			get {
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, this, new Vector3(1f, 1f, 1f));
				double ex = Math.Asin(Math.Clamp(-m.m12, -1f, 1f)), ey, ez;
				if(Math.Cos(ex) > 1e-6){ ey = Math.Atan2(m.m02, m.m22); ez = Math.Atan2(m.m10, m.m11); }
				else { ey = Math.Atan2(-m.m20, m.m00); ez = 0; }
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
			set { this = AngleAxis(value.y, Vector3.up) * AngleAxis(value.x, Vector3.right) * AngleAxis(value.z, Vector3.forward); }
		}
		public static Quaternion operator *(Quaternion a, Quaternion b){
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion rotation, Vector3 point){
			Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 t = Vector3.Cross(q, point) * 2f;
			return point + t * rotation.w + Vector3.Cross(q, t);
		}
		static float Wrap(double rad){ float d = (float)(rad * (180.0 / Math.PI)); return d < 0f ? d + 360f : d; }
		Quaternion Normalized(){ float m = (float)Math.Sqrt(x * x + y * y + z * z + w * w); return m < 1e-12f ? identity : new Quaternion(x / m, y / m, z / m, w / m); }
		static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22){
			float t = m00 + m11 + m22, s;
			if(t > 0f){ s = (float)Math.Sqrt(t + 1f) * 2f; return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4f).Normalized(); }
			if(m00 > m11 && m00 > m22){ s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f; return new Quaternion(s / 4f, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s).Normalized(); }
			if(m11 > m22){ s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f; return new Quaternion((m01 + m10) / s, s / 4f, (m12 + m21) / s, (m02 - m20) / s).Normalized(); }
			s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
			return new Quaternion((m02 + m20) / s, (m12 + m21) / s, s / 4f, (m10 - m01) / s).Normalized();
		}
	}

	public struct Matrix4x4 {
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s){
			float x = q.x, y = q.y, z = q.z, w = q.w;
			return new Matrix4x4 {
				m00 = (1f - 2f * (y * y + z * z)) * s.x, m01 = 2f * (x * y - w * z) * s.y, m02 = 2f * (x * z + w * y) * s.z, m03 = pos.x,
				m10 = 2f * (x * y + w * z) * s.x, m11 = (1f - 2f * (x * x + z * z)) * s.y, m12 = 2f * (y * z - w * x) * s.z, m13 = pos.y,
				m20 = 2f * (x * z - w * y) * s.x, m21 = 2f * (y * z + w * x) * s.y, m22 = (1f - 2f * (x * x + y * y)) * s.z, m23 = pos.z,
				m33 = 1f };
		}
		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s){ this = TRS(pos, q, s); }
		public Vector3 MultiplyPoint(Vector3 p){
			float w = 1f / (m30 * p.x + m31 * p.y + m32 * p.z + m33);
			return new Vector3((m00 * p.x + m01 * p.y + m02 * p.z + m03) * w, (m10 * p.x + m11 * p.y + m12 * p.z + m13) * w, (m20 * p.x + m21 * p.y + m22 * p.z + m23) * w);
		}
		public Vector3 MultiplyVector(Vector3 v){
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
		}
		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs){
			float[] a = lhs.ToArray(), b = rhs.ToArray(), c = new float[16];
			for(int r = 0; r < 4; r++) for(int k = 0; k < 4; k++) for(int i = 0; i < 4; i++) c[r * 4 + k] += a[r * 4 + i] * b[i * 4 + k];
			return FromArray(c);
		}
		// Gauss-Jordan elimination with partial pivoting; a singular matrix gives the zero matrix.
		public Matrix4x4 inverse {
			get {
				float[] a = ToArray();
				double[,] g = new double[4, 8];
				for(int r = 0; r < 4; r++){ for(int c = 0; c < 4; c++) g[r, c] = a[r * 4 + c]; g[r, r + 4] = 1; }
				for(int c = 0; c < 4; c++){
					int p = c;
					for(int r = c + 1; r < 4; r++) if(Math.Abs(g[r, c]) > Math.Abs(g[p, c])) p = r;
					if(Math.Abs(g[p, c]) < 1e-12) return new Matrix4x4();
					for(int k = 0; k < 8; k++){ double t = g[c, k]; g[c, k] = g[p, k]; g[p, k] = t; }
					double d = g[c, c];
					for(int k = 0; k < 8; k++) g[c, k] /= d;
					for(int r = 0; r < 4; r++){
						if(r == c || g[r, c] == 0) continue;
						double f = g[r, c];
						for(int k = 0; k < 8; k++) g[r, k] -= f * g[c, k];
					}
				}
				for(int r = 0; r < 4; r++) for(int c = 0; c < 4; c++) a[r * 4 + c] = (float)g[r, c + 4];
				return FromArray(a);
			}
		}
		float[] ToArray(){ return new[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 }; }
		static Matrix4x4 FromArray(float[] a){
			return new Matrix4x4 { m00 = a[0], m01 = a[1], m02 = a[2], m03 = a[3], m10 = a[4], m11 = a[5], m12 = a[6], m13 = a[7],
				m20 = a[8], m21 = a[9], m22 = a[10], m23 = a[11], m30 = a[12], m31 = a[13], m32 = a[14], m33 = a[15] };
		}
	}

	public struct Rect {
		float rx, ry, rw, rh;
		public Rect(float x, float y, float width, float height){ rx = x; ry = y; rw = width; rh = height; }
		public Rect(Rect source){ this = source; }
		public float x { get { return rx; } set { rx = value; } }
		public float y { get { return ry; } set { ry = value; } }
		public float width { get { return rw; } set { rw = value; } }
		public float height { get { return rh; } set { rh = value; } }
		public float xMin { get { return rx; } set { float m = xMax; rx = value; rw = m - value; } }
		public float yMin { get { return ry; } set { float m = yMax; ry = value; rh = m - value; } }
		public float xMax { get { return rx + rw; } set { rw = value - rx; } }
		public float yMax { get { return ry + rh; } set { rh = value - ry; } }
		public void Set(float x, float y, float width, float height){ rx = x; ry = y; rw = width; rh = height; }
		public bool Contains(Vector2 point){ return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
		public override string ToString(){ return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", rx, ry, rw, rh); }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a){ this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) {}
		public override string ToString(){ return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a){ this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c){ return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
		public static implicit operator Color32(Color c){ return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }
		static byte B(float f){ return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
	}

	public struct Ray {
		/// <summary>
		/// Unity's Ray constructor is public. This one is internal, so only code in this assembly
		/// can build a ray.
		/// </summary>
		internal Ray(Vector3 origin, Vector3 direction){ this.origin = origin; this.direction = direction.normalized; }
		public Vector3 origin { get; set; }
		/// <summary>
		/// Unity's setter normalizes the assigned direction. This one stores it as given, so only
		/// the constructor guarantees unit length.
		/// </summary>
		public Vector3 direction { get; set; }
	}

	public struct BoneWeight {
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
		public static bool operator ==(BoneWeight lhs, BoneWeight rhs){
			return lhs.boneIndex0 == rhs.boneIndex0 && lhs.boneIndex1 == rhs.boneIndex1 && lhs.boneIndex2 == rhs.boneIndex2 && lhs.boneIndex3 == rhs.boneIndex3
				&& lhs.weight0 == rhs.weight0 && lhs.weight1 == rhs.weight1 && lhs.weight2 == rhs.weight2 && lhs.weight3 == rhs.weight3;
		}
		public static bool operator !=(BoneWeight lhs, BoneWeight rhs){ return !(lhs == rhs); }
		public override bool Equals(object o){ return o is BoneWeight w && this == w; }
		public override int GetHashCode(){ return HashCode.Combine(boneIndex0, boneIndex1, boneIndex2, boneIndex3, weight0, weight1, weight2, weight3); }
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);
		public static float Abs(float f){ return Math.Abs(f); }
		public static bool Approximately(float a, float b){ return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f); }
		public static float Atan2(float y, float x){ return (float)Math.Atan2(y, x); }
		public static int CeilToInt(float f){ return (int)Math.Ceiling(f); }
		public static float Clamp(float value, float min, float max){ return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value){ return Clamp(value, 0f, 1f); }
		public static float Cos(float f){ return (float)Math.Cos(f); }
		public static float DeltaAngle(float current, float target){
			float d = target - current;
			d -= (float)Math.Floor(d / 360f) * 360f;
			return d > 180f ? d - 360f : d;
		}
		public static float Floor(float f){ return (float)Math.Floor(f); }
		public static int FloorToInt(float f){ return (int)Math.Floor(f); }
		public static float Lerp(float a, float b, float t){ return a + (b - a) * Clamp01(t); }
		public static float Min(float a, float b){ return a < b ? a : b; }
		public static float Max(float a, float b){ return a > b ? a : b; }
		public static float Pow(float f, float p){ return (float)Math.Pow(f, p); }
		public static float Round(float f){ return (float)Math.Round(f); }
		public static int RoundToInt(float f){ return (int)Math.Round(f); }
		public static float Sign(float f){ return f >= 0f ? 1f : -1f; }
		public static float Sin(float f){ return (float)Math.Sin(f); }
		public static float Sqrt(float f){ return (float)Math.Sqrt(f); }
		public static float Tan(float f){ return (float)Math.Tan(f); }
	}
}

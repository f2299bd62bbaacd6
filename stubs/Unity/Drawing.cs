// Stand-in for Unity's UnityEngine GL and Graphics: immediate drawing calls that draw nothing, no engine.
namespace UnityEngine {
	public static class GL {
		public const int LINES = 1;
		public const int TRIANGLES = 4;
		public const int QUADS = 7;
		public static bool sRGBWrite { get; set; }
		public static void Begin(int mode){}
		public static void End(){}
		public static void Color(Color c){}
		public static void Vertex(Vector3 v){}
		public static void Vertex3(float x, float y, float z){}
		public static void PushMatrix(){}
		public static void PopMatrix(){}
		public static void MultMatrix(Matrix4x4 m){}
		public static void LoadPixelMatrix(float left, float right, float bottom, float top){}
		public static void Viewport(Rect pixelRect){}
		// The only call with an effect: clearing colour fills the active render texture's pixels.
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor){
			RenderTexture rt = RenderTexture.active;
			if(clearColor && rt != null) System.Array.Fill(rt.Pixels, (Color32)backgroundColor);
		}
	}

	public static class Graphics {
		public static void DrawTexture(Rect screenRect, Texture texture){}
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat){}
	}
}

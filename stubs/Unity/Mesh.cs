// Stand-in for Unity's UnityEngine Mesh, Shader, Material and textures: plain data, no engine. Pixel arrays hold the bottom row first, as Unity's do.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public enum TextureFormat { ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0 }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum RenderTextureReadWrite { Linear = 1 }

	// Arrays go in and out as copies; an unset array reads as an empty one.
	public sealed class Mesh : Object {
		Vector3[] vs = new Vector3[0], ns = new Vector3[0];
		Vector4[] ts = new Vector4[0];
		Color32[] cs = new Color32[0];
		BoneWeight[] bw = new BoneWeight[0];
		Vector2[] u0 = new Vector2[0], u1 = new Vector2[0], u2 = new Vector2[0], u3 = new Vector2[0];
		List<int[]> subMeshes = new List<int[]>();
		static T[] Dup<T>(T[] a){ return a == null ? new T[0] : (T[])a.Clone(); }
		public Vector3[] vertices { get { return Dup(vs); } set { vs = Dup(value); } }
		/// <summary>
		/// Normals, tangents, colours, bone weights and UVs accept arrays of any length here,
		/// unlike Unity, which logs an error and ignores an array whose length differs from the
		/// vertex count.
		/// </summary>
		public Vector3[] normals { get { return Dup(ns); } set { ns = Dup(value); } }
		public Vector4[] tangents { get { return Dup(ts); } set { ts = Dup(value); } }
		public Color32[] colors32 { get { return Dup(cs); } set { cs = Dup(value); } }
		public BoneWeight[] boneWeights { get { return Dup(bw); } set { bw = Dup(value); } }
		public Vector2[] uv { get { return Dup(u0); } set { u0 = Dup(value); } }
		public Vector2[] uv2 { get { return Dup(u1); } set { u1 = Dup(value); } }
		public Vector2[] uv3 { get { return Dup(u2); } set { u2 = Dup(value); } }
		public Vector2[] uv4 { get { return Dup(u3); } set { u3 = Dup(value); } }
		public int vertexCount { get { return vs.Length; } }
		public int subMeshCount {
			get { return subMeshes.Count; }
			set {
				while(subMeshes.Count < value) subMeshes.Add(new int[0]);
				if(subMeshes.Count > value) subMeshes.RemoveRange(Math.Max(value, 0), subMeshes.Count - Math.Max(value, 0));
			}
		}
		public void Clear(){
			vs = new Vector3[0]; ns = new Vector3[0]; ts = new Vector4[0]; cs = new Color32[0]; bw = new BoneWeight[0];
			u0 = new Vector2[0]; u1 = new Vector2[0]; u2 = new Vector2[0]; u3 = new Vector2[0];
			subMeshes.Clear();
		}
		// Like Unity, a sub-mesh index out of range is reported and ignored rather than thrown.
		public void SetTriangles(int[] triangles, int submesh){
			if(submesh < 0 || submesh >= subMeshes.Count){ Console.Error.WriteLine("Failed setting triangles. Submesh index is out of bounds."); return; }
			// Indices are stored unchecked, unlike Unity, which refuses triangles that refer past
			// the vertex count or whose count is not a multiple of three.
			subMeshes[submesh] = Dup(triangles);
		}
		public int[] GetTriangles(int submesh){
			if(submesh < 0 || submesh >= subMeshes.Count){ Console.Error.WriteLine("Failed getting triangles. Submesh index is out of bounds."); return new int[0]; }
			return Dup(subMeshes[submesh]);
		}
		/// <summary>
		/// Does nothing here, so the data stays readable whatever the flag. Unity uploads the data
		/// and, given true, frees the readable copy.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable){}
		internal override Object Clone(){
			Mesh m = (Mesh)base.Clone();
			m.vs = Dup(vs); m.ns = Dup(ns); m.ts = Dup(ts); m.cs = Dup(cs); m.bw = Dup(bw);
			m.u0 = Dup(u0); m.u1 = Dup(u1); m.u2 = Dup(u2); m.u3 = Dup(u3);
			m.subMeshes = subMeshes.ConvertAll(Dup);
			return m;
		}
	}

	// Every shader name is known; the host may list the texture properties a shader has.
	public sealed class Shader : Object {
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
		public readonly List<string> TexturePropertyNames = new List<string>();
		Shader(){}
		public static Shader Find(string name){
			if(name == null) return null;
			// Unity's Find gives null for a shader it cannot find. Here any non-null name creates
			// and caches one.
			if(!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object {
		Dictionary<string, object> values = new Dictionary<string, object>();
		public Material(Shader shader){ this.shader = shader; }
		public Shader shader { get; set; }
		/// <summary>
		/// Always reports success without selecting anything to draw with.
		/// </summary>
		public bool SetPass(int pass){ return true; }
		public void SetColor(string name, Color value){ values[name] = value; }
		public void SetFloat(string name, float value){ values[name] = value; }
		public void SetVector(string name, Vector4 value){ values[name] = value; }
		public void SetTexture(string name, Texture value){ values[name] = value; }
		public Texture GetTexture(string name){ return values.TryGetValue(name, out object v) ? v as Texture : null; }
		// Tiling and offset come from the "<name>_ST" vector (scale x, scale y, offset x, offset y) when one is set.
		public Vector2 GetTextureOffset(string name){ return values.TryGetValue(name + "_ST", out object v) && v is Vector4 st ? new Vector2(st.z, st.w) : new Vector2(0f, 0f); }
		public Vector2 GetTextureScale(string name){ return values.TryGetValue(name + "_ST", out object v) && v is Vector4 st ? new Vector2(st.x, st.y) : new Vector2(1f, 1f); }
		internal override Object Clone(){ Material m = (Material)base.Clone(); m.values = new Dictionary<string, object>(values); return m; }
	}

	public class Texture : Object {
		protected Texture(){}
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture {
		internal Color32[] Pixels = new Color32[0];
		public Texture2D(int width, int height){ Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) {}
		internal void Resize(int w, int h){ width = w; height = h; Pixels = new Color32[Math.Max(w, 0) * Math.Max(h, 0)]; }
		public void Apply(bool updateMipmaps){}
		// Copies a block of RenderTexture.active's pixels (origin bottom-left) into this texture.
		public void ReadPixels(Rect source, int destX, int destY){
			RenderTexture rt = RenderTexture.active;
			if(rt == null) return;
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			for(int j = 0; j < h; j++) for(int i = 0; i < w; i++){
				int x = sx + i, y = sy + j, dx = destX + i, dy = destY + j;
				if(x < 0 || y < 0 || x >= rt.width || y >= rt.height || dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
				Pixels[dy * width + dx] = rt.Pixels[y * rt.width + x];
			}
		}
		internal override Object Clone(){ Texture2D t = (Texture2D)base.Clone(); t.Pixels = (Color32[])Pixels.Clone(); return t; }
	}

	public static class ImageConversion {
		// Decodes PNG or JPG data; image rows come top first, so they are flipped into bottom-first order.
		public static bool LoadImage(this Texture2D tex, byte[] data){
			if(tex == null || data == null || data.Length == 0) return false;
			StbImageSharp.ImageResult img;
			try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); } catch(Exception){ return false; }
			if(img == null) return false;
			tex.Resize(img.Width, img.Height);
			byte[] d = img.Data;
			for(int y = 0; y < img.Height; y++) for(int x = 0; x < img.Width; x++){
				int s = ((img.Height - 1 - y) * img.Width + x) * 4;
				tex.Pixels[y * img.Width + x] = new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]);
			}
			return true;
		}
		// A texture with no pixels cannot be encoded: null, as for a failed encode.
		public static byte[] EncodeToPNG(this Texture2D tex){
			int w = tex.width, h = tex.height;
			if(w <= 0 || h <= 0) return null;
			byte[] d = new byte[w * h * 4];
			for(int y = 0; y < h; y++) for(int x = 0; x < w; x++){
				Color32 c = tex.Pixels[(h - 1 - y) * w + x];
				int s = (y * w + x) * 4;
				d[s] = c.r; d[s + 1] = c.g; d[s + 2] = c.b; d[s + 3] = c.a;
			}
			using(MemoryStream ms = new MemoryStream()){
				new StbImageWriteSharp.ImageWriter().WritePng(d, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	public sealed class RenderTexture : Texture {
		bool created;
		internal Color32[] Pixels;
		RenderTexture(int w, int h, int aa){ width = w; height = h; antiAliasing = aa; Pixels = new Color32[Math.Max(w, 0) * Math.Max(h, 0)]; created = true; }
		public static RenderTexture active { get; set; }
		public int antiAliasing { get; set; }
		public bool IsCreated(){ return created; }
		public void Release(){ created = false; }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite){
			return GetTemporary(width, height, depthBuffer, format, readWrite, 1);
		}
		/// <summary>
		/// Each call makes a fresh texture, ignoring depth, format and colour space, unlike Unity,
		/// which may hand back a pooled texture released earlier.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing){
			return new RenderTexture(width, height, antiAliasing);
		}
		public static void ReleaseTemporary(RenderTexture temp){ if(temp != null) temp.Release(); }
	}
}

/*
 * A mesh vertex that carries position, color, normal, tangent, bone weight and four UV channels.
 * It links to the ControlPoint whose Position drives its UV, and to the owning MeshEditSession.
 * Duplicate registers the copy with both the owner and the point. As a result, later moves of that
 * point also write UVs into the copy.
 */
namespace Core {
	using System.Collections.Generic;
	using UnityEngine;
	using App.Widgets;
	
	public class Vertex2 {
		public int Index;
		public MeshEditSession Owner;
		public List<Triangle> Triangles;
		public ControlPoint Point;
		public Vector3 Position;
		public Color32 Color;
		public Vector3 Normal;
		public Vector4 Tangent;
		public BoneWeight BoneWeight;
		public Vector2 UV0;
		public Vector2 UV1;
		public Vector2 UV2;
		public Vector2 UV3;
	
		public Vertex2(MeshEditSession owner,Vector3 position) {
			this.Owner = owner;
			this.Position = position;
			this.Triangles = new List<Triangle>();
		}
	
		//copy
		public Vertex2 Duplicate(){
			var vertex = new Vertex2(this.Owner, this.Position);
			this.Owner.Vertices.Add(vertex);
			vertex.Triangles = new List<Triangle>();
			vertex.Point = this.Point;
			vertex.Position = this.Position;
			vertex.Tangent = this.Tangent;
			vertex.BoneWeight = this.BoneWeight;
			vertex.Color = this.Color;
			vertex.Normal = this.Normal;
			vertex.UV0 = this.UV0;
			vertex.UV1 = this.UV1;
			vertex.UV2 = this.UV2;
			vertex.UV3 = this.UV3;
			this.Point.Vertices.Add(vertex);
			return vertex;
		}
		/// <summary>
		/// Compares every attribute except Position, Point and Triangles. Color is compared one
		/// channel at a time.
		/// </summary>
		public bool HasSameAttributes(Vertex2 vertex) {
			return 
					this.UV0 == vertex.UV0 
				&&	this.UV1 == vertex.UV1 
				&&	this.UV2 == vertex.UV2 
				&&	this.UV3 == vertex.UV3 
				&&	this.Normal == vertex.Normal 
				&&	this.BoneWeight == vertex.BoneWeight 
				&&	this.Tangent == vertex.Tangent 
				&&	this.Color.a == vertex.Color.a 
				&&	this.Color.r == vertex.Color.r 
				&&	this.Color.g == vertex.Color.g 
				&&	this.Color.b == vertex.Color.b;
		
		}

		/// <summary>
		/// Channels 0 to 3 map to UV0 to UV3; any other channel throws.
		/// </summary>
		public Vector2 GetUV(int channel) {
			switch (channel) {
				case 0:
					return this.UV0;
				case 1:
					return this.UV1;
				case 2:
					return this.UV2;
				case 3:
					return this.UV3;
			}
			throw new System.Exception();
		}

		/// <summary>
		/// Unlike GetUV, an out-of-range channel is ignored silently.
		/// </summary>
		public void SetUV(int channel,Vector2 uv) {
			switch (channel) {
				case 0:
					this.UV0 = uv;
					break;
				case 1:
					this.UV1 = uv;
					break;
				case 2:
					this.UV2 = uv;
					break;
				case 3:
					this.UV3 = uv;
					break;
			}
		}	
	}
}

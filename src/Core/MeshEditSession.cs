/*
 * Holds an editable copy of one mesh as element lists, selection lists and per-channel flags, and
 * writes that copy back into the Unity Mesh. The constructor takes the object, mesh and
 * editability from a MeshSource, while the lists are filled by other code. IsEditing gates each
 * method that changes the mesh or the UV flags. WriteMesh rebuilds the mesh from Vertices and
 * Triangles, then writes only the UV channels and attribute arrays whose flags are set.
 */
using UnityEngine;
using System.Collections.Generic;

using App.Widgets;
using UvEditing;

namespace Core
{
	/** @private */
	public class MeshEditSession
	{
		/** @private */
		public GameObject Source;
		/** @private */
		public Mesh Mesh;
		/** @private */
		public int SubMeshCount;
		/** @private */
		public bool IsEditing;
		
		/** @private */
		public bool HasNormals;
		/** @private */
		public bool HasColors;
		/** @private */
		public bool HasTangents;
		/** @private */
		public bool HasBones;
		
		/** @private */
		public bool HasUv0;
		/** @private */
		public bool HasUv1;
		/** @private */
		public bool HasUv2;
		/** @private */
		public bool HasUv3;
		
		/** @private */
		public List<Vertex2> Vertices = new List<Vertex2>();
		/** @private */
		public List<ControlPoint> Edges = new List<ControlPoint>();
		/** @private */
		public List<Edge> Points = new List<Edge>();
		/** @private */
		public List<Triangle> Triangles = new List<Triangle>();
		/** @private */
		public List<ControlPoint> SelectedEdges = new List<ControlPoint>();
		/** @private */
		public List<Edge> SelectedPoints = new List<Edge>();
		/** @private */
		public List<Edge> HiddenPoints = new List<Edge>();
		/** @private */
		public Dictionary<Vector3, List<Vertex2>> VerticesByPosition = new Dictionary<Vector3, List<Vertex2>>();
		
		/** @private */
		public MeshEditSession(MeshSource editableModel)
		{
			Source		= editableModel.SourceObject;
			Mesh		= editableModel.Mesh;
			IsEditing	= editableModel.IsEditable;
			
			// Read at once, so a source whose Mesh is null throws here; WriteMesh later restores
			// this count on the mesh.
			SubMeshCount = Mesh.subMeshCount;
		}
		
		/** @private */
		public void Prepare()
		{
		}
		
		/** @private */
		public void ResetVertexStates()
		{
			// Turns editing on without checking the source's editability and resets Flags on three
			// lists; Vertices and the selection lists are untouched.
			IsEditing = true;
			
			int ii;
			for (ii = Edges.Count - 1; ii >= 0; ii--) Edges[ii].Flags = LayoutOptions.Value1;
			for (ii = Points.Count - 1; ii >= 0; ii--) Points[ii].Flags = LayoutOptions.Value1;
			for (ii = Triangles.Count - 1; ii >= 0; ii--) Triangles[ii].Flags = LayoutOptions.Value1;
		}
				
		/** @private */
		public bool HasUvChannel( int channel )
		{
			switch (channel)
			{
				case 0: return HasUv0;
				case 1: return HasUv1;
				case 2: return HasUv2;
				case 3: return HasUv3;
			}
			
			// Channels outside 0 to 3 report false.
			return false;
		}
		
		/** @private */
		public void PushChannelToVertices( int sourceChannel, int targetChannel )
		{
			if (this.IsEditing)
			{
				for (int ii = Vertices.Count - 1; ii >= 0; ii--)
				{
					Vertex2 v = Vertices[ii];
					// Copies per vertex only, leaving the target channel's flag unchanged, so
					// WriteMesh writes that channel only once EnableUvChannel or setUV has set its
					// flag.
					v.SetUV( targetChannel, v.GetUV( sourceChannel ) );
				}
			}
		}

		/** @private */
		private Vector2[] getUV( int channel )
		{
			// Sized from the mesh's vertex count; updateModelUV uses only the length, so when the
			// mesh has no vertices no UV channel is rebuilt.
			Vector2[] _UV = new Vector2[ Mesh.vertexCount ];
			
			switch (channel)
			{
				case 0:
					Mesh.uv.CopyTo(_UV, 0);
					break;
				case 1:
					Mesh.uv2.CopyTo(_UV, 0);
					break;
				case 2:
					Mesh.uv3.CopyTo(_UV, 0);
					break;
				case 3:
					Mesh.uv4.CopyTo(_UV, 0);
					break;
			}
			
			return _UV;
		}
		
		/** @private */
		private void setUV(Vector2[] sourceUV, int type)
		{
			if (this.IsEditing)
			{
				switch (type)
				{
					case 0:
						Mesh.uv = sourceUV;
						// Only a non-empty array sets the flag; the empty array updateModelUV
						// passes for a disabled channel clears the mesh channel and leaves the
						// flag off.
						if (sourceUV.Length > 0) HasUv0 = true;
						break;
					case 1:
						Mesh.uv2 = sourceUV;
						if (sourceUV.Length > 0) HasUv1 = true;
						break;					
					case 2:
						Mesh.uv3 = sourceUV;
						if (sourceUV.Length > 0) HasUv2 = true;
						break;
					case 3:
						Mesh.uv4 = sourceUV;
						if (sourceUV.Length > 0) HasUv3 = true;
						break;
				}
			}
		}
		
		/** @private */
		public void EnableUvChannel( int channel ) 
		{
			if (this.IsEditing)
			{
				switch (channel)
				{
					case 0:
						HasUv0 = true;
						break;
					case 1:
						HasUv1 = true;
						break;
					case 2:
						HasUv2 = true;
						break;
					case 3:
						HasUv3 = true;
						break;
				}
			}
		}
		
		/** @private */
		public void DisableUvChannel( int channel ) 
		{
			if (this.IsEditing)
			{
				switch (channel)
				{
					case 0:
						HasUv0 = false;
						break;
					case 1:
						HasUv1 = false;
						break;
					case 2:
						HasUv2 = false;
						break;
					case 3:
						HasUv3 = false;
						break;
				}
			}
		}
		
		/** @private */
		public void WriteMesh()
		{
			if (!IsEditing) return;
			
			Mesh.Clear();
			
			Vector3[] vertices = new Vector3[Vertices.Count];
			
			// Vertex position
			int ii;
			for (ii = Vertices.Count - 1; ii >= 0; ii--)
			{
				vertices[ii] = Vertices[ii].Position;
				// Index is renumbered to the array position, and the triangle loop reads it, so
				// positions must be written first.
				Vertices[ii].Index = ii;
			}
			
			Mesh.vertices = vertices;
			  
			// Set before SetTriangles, which needs each submesh index below subMeshCount.
			Mesh.subMeshCount = SubMeshCount;

			// Vertex indexes
			List<int>[] indeces = new List<int>[ SubMeshCount ];

			for (ii = SubMeshCount - 1; ii >= 0; ii--) indeces[ii] = new List<int>();

			for (ii = Triangles.Count - 1; ii >= 0; ii--)
			{
				Triangle _face = Triangles[ii];
				// Label picks the submesh and must lie in 0 to SubMeshCount-1, or this index
				// throws. The loop runs backward: with Triangles A(label 0), B(label 1), C(label
				// 0), submesh 0 gets C's three indices, then A's.
				List<int> _indices = indeces[_face.Label];
				_indices.Add(_face.Vertex0.Index);
				_indices.Add(_face.Vertex1.Index);
				_indices.Add(_face.Vertex2.Index);
			}

			for (ii = 0; ii < SubMeshCount; ii++) Mesh.SetTriangles(indeces[ii].ToArray(), ii);
			
			updateModelUV();
			
			// Vertex normals
			if (HasNormals) updateModelNormals();
			if (HasColors) updateModelColors();
			if (HasTangents) updateModelTangents();
			if (HasBones) updateModelBones();
			
			// Passing false keeps the mesh data readable from scripts after the upload.
			Mesh.UploadMeshData(false);
		}

		/** @private */
		private void updateModelUV()
		{
			for (int ii = 0; ii < 4; ii++)
			{
				if (HasUvChannel(ii))
				{
					Vector2[] uvs = getUV(ii);

					if (uvs != null && uvs.Length > 0)
					{
						Vector2[] uv = new Vector2[Vertices.Count];
						for (int jj = Vertices.Count - 1; jj >= 0; jj--)
						{
							Vector2 r = Vertices[jj].GetUV( ii );
							// Set changes the array element in place, since an array element is a
							// variable, not a copy; jj matches the Index assigned in WriteMesh.
							uv[ jj ].Set( r.x, r.y );
						}
						setUV(uv, ii);
					}
				}
				else
				{
					setUV(new Vector2[0], ii);
				}
			}
		}
		
		/** @private */
		private void updateModelNormals()
		{
			Vector3[] normals =  new Vector3[Vertices.Count];
			
			for (int ii = Vertices.Count - 1; ii >= 0; ii--)
			{
				// Filled in the same index order as positions, so every attribute array lines up
				// with the vertices array.
				normals[ii] = Vertices[ii].Normal;
			}
			
			Mesh.normals = normals;
		}

		/** @private */
		private void updateModelColors()
		{
			Color32[] colors = new Color32[Vertices.Count];
			
			for (int ii = Vertices.Count - 1; ii >= 0; ii--)
			{
				colors[ii] = Vertices[ii].Color;
			}
			
			Mesh.colors32 = colors;
		}

		/** @private */
		private void updateModelTangents()
		{
			Vector4[] tangents = new Vector4[Vertices.Count];
			
			for (int ii = Vertices.Count - 1; ii >= 0; ii--)
			{
				tangents[ii] = Vertices[ii].Tangent;
			}
			
			Mesh.tangents = tangents;
		}

		/** @private */
		private void updateModelBones()
		{
			BoneWeight[] boneWeights = new BoneWeight[Vertices.Count];
			
			for (int ii = Vertices.Count - 1; ii >= 0; ii--)
			{
				boneWeights[ii] = Vertices[ii].BoneWeight;
			}

			Mesh.boneWeights = boneWeights;
		}
	}
}

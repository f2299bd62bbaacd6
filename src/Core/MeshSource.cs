using UnityEngine;
using UnityEditor;

namespace Core
{
	/**
	 * This class provides information of editable object.
	 * 
	 * @see Core.SelectionTracker
	 */
	public class MeshSource
	{
		/**
		 * GameObject.
		 */
		public GameObject SourceObject;
		
		/**
		 * Mesh.
		 */
		public Mesh Mesh;
		
		/**
		 * Materials array that Object has.
		 */
		public Material[] Materials;
		
		/**
		 * If is true, display the editing button.
		 */
		public bool IsEditable;
		
		//GameObject
		MeshFilter meshFilter;
		/// <summary>
		/// Kept for the constructor's lookup; the mesh filter takes priority when both components
		/// hold a mesh.
		/// </summary>
		SkinnedMeshRenderer skinnedMeshRenderer;
		
		/**
		 * Constructor.
		 */
		public MeshSource(Mesh mesh)
		{
			this.Mesh = mesh;
			
			// Only a mesh saved under the project's Assets folder and not flagged NotEditable
			// counts as editable.
			IsEditable = isEditableMesh(mesh);
		}
		
		/**
		 * Constructor.
		 * 
		 * <p>If neither the mesh filter nor the skinned mesh renderer of gameObject holds a shared mesh,
		 * the Mesh field stays null.</p>
		 */
		public MeshSource(GameObject gameObject)
		{
			this.SourceObject = gameObject;
			// Stays true when no mesh is found; callers skip such sources because Mesh is null.
			IsEditable = true;
			
			meshFilter = gameObject.GetComponent<MeshFilter>();
			skinnedMeshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
			
			if (meshFilter != null && meshFilter.sharedMesh != null)
			{
				Mesh = meshFilter.sharedMesh;
				Renderer renderer = gameObject.GetComponent<Renderer>();
				if (renderer != null) Materials = renderer.sharedMaterials;
				
				IsEditable = isEditableMesh(meshFilter.sharedMesh);
			}
			else if (skinnedMeshRenderer != null && skinnedMeshRenderer.sharedMesh != null)
			{
				Mesh = skinnedMeshRenderer.sharedMesh;
				Materials = skinnedMeshRenderer.sharedMaterials;
				
				IsEditable = isEditableMesh(skinnedMeshRenderer.sharedMesh);
			}			
		}
		
		private bool isEditableMesh(Mesh mesh)
		{
			string path = AssetDatabase.GetAssetPath(mesh);
			// Guards StartsWith against a null path; a mesh with no asset path is then not
			// editable.
			if (path == null) path = "";
			
			return (mesh.hideFlags & HideFlags.NotEditable) == 0 && path.StartsWith("Assets");
		}
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEditor;

namespace Core
{
	/**
	 * SelectionTracker keeps the list of selected objects that are editable with PELTETRAEditor.
	 * 
	 * @see Core.MeshSource
	 */
	public class SelectionTracker
	{
		
		//***********************************
		//		Singleton
		//***********************************
		private static SelectionTracker instance;
		
		//***********************************
		//		Properties
		//***********************************
		private List<MeshSource> selectedGameObjects;

		//===================================
		//  PUBLIC STATIC METHODS
		//===================================
		/**
		 * Gets the singleton instance of SelectionTracker.
		 */
		public static SelectionTracker Instance()
		{
			if (instance == null) instance = new SelectionTracker();
			
			return instance;
		}

		//constructor
		/** @private */
		public SelectionTracker()
		{
			selectedGameObjects = new List<MeshSource>();
		}
		
		/** @private */
		public void Release()
		{
			instance = null;
		}
		
		//===================================
		// PUBLIC METHODS
		//===================================		
		
		/**
		 * Updates the selected object list of MeshSource.
		 * 
		 * @returns				If is true, update the editable object list.
		 */
		public bool RefreshSelection()
		{
			// Selection is treated as changed when any mesh is new or the count differs; the same
			// meshes in a different order count as unchanged.
			bool isDirty = false;
			int selectLength = selectedGameObjects.Count;
			UnityEngine.Object[] objects = Selection.objects;
			List<MeshSource> newGameObjects = new List<MeshSource>();
			
			for (int ii = 0; ii < objects.Length; ii++)
			{
				UnityEngine.Object obj = objects[ii];
				
				MeshSource editableModel = null;
				
				// Objects that are neither GameObjects nor Meshes are ignored.
				if (obj is GameObject) editableModel = new MeshSource(obj as GameObject);
				else if (obj is Mesh) editableModel = new MeshSource(obj as Mesh);
				
				if (editableModel != null && editableModel.Mesh != null)
				{
					newGameObjects.Add(editableModel);
					
					// Compares by mesh, so two objects sharing one mesh look the same to this
					// check.
					if (!isDirty && !contains(editableModel.Mesh)) isDirty = true;
				}
			}
			
			if (selectLength != newGameObjects.Count) isDirty = true;
			
			if (isDirty)
			{
				selectedGameObjects.Clear();
				// On change the list is replaced, so references taken earlier from
				// GetSelectedSources keep the cleared old list.
				selectedGameObjects = newGameObjects;
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/**
		 * Gets Selected Game Object List
		 */
		public List<MeshSource> GetSelectedSources()
		{
			// Returns the live list, not a copy.
			return selectedGameObjects;
		}
		
		/**
		 * Check if the submitted GameObject is included in the selection list.
		 */
		private bool contains(GameObject gameObject)
		{
			for (int ii = selectedGameObjects.Count - 1; ii >= 0; ii--)
			{
				if (selectedGameObjects[ii].SourceObject == gameObject) return true;
			}
			return false;
		}
		
		/**
		 * Check if the submitted Mesh is included in the selection list.
		 */
		private bool contains(Mesh mesh)
		{
			for (int ii = selectedGameObjects.Count - 1; ii >= 0; ii--)
			{
				if (selectedGameObjects[ii].Mesh == mesh) return true;
			}
			return false;
		}
	}
}

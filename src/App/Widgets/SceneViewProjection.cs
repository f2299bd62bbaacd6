/*
 * Projects the triangles as seen from the editor's last active scene view camera. The object's
 * local-to-world matrix followed by the camera's world-to-local matrix puts the mesh into camera
 * space, and ProjectTriangles keeps the x and y of the result. Without an open scene view or a
 * scene object, it logs a warning, sets the result and returns null, which Run treats as an
 * immediate end.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace App.Widgets
{
    public class SceneViewProjection : UvEditing.ProjectorBase
    {
        public SceneViewProjection(MeshEditSession editor, List<Triangle> triangles, bool normalize) : base(editor, triangles, normalize, false)
        {
        }

        protected override System.Collections.Generic.IEnumerator<float> Project(UnityEngine.Matrix4x4 matrix,
            Transform goTransform, Quaternion goRotation)
        {
            if (UnityEditor.SceneView.lastActiveSceneView == null)
            {
                Debug.LogWarning("Mapping failed: the scene view window is not opened");
                SetResult(EventPhase.Value2);
                return null;
            }
            if (goTransform == null)
            {
                Debug.LogWarning("Mapping failed: the object is not on the scene"); 
                SetResult(EventPhase.Value2);
                return null;
            }

            matrix =
                UnityEditor.SceneView.lastActiveSceneView.camera.transform.worldToLocalMatrix * goTransform.localToWorldMatrix;
            return ProjectTriangles(Triangles, matrix);
        }
    }
}

/*
 * Projects all triangles in one pass through a single rotation: FromToRotation turning
 * forwardVector onto upVector, applied after the object rotation passed in by Run. The incoming
 * matrix is a copy, so SetTRS replaces it locally and its value from Run is not used.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace App.Widgets
{
    public class ForwardUpProjection : UvEditing.ProjectorBase
    {
        private Vector3 forwardVector;
        private Vector3 upVector;

        protected override System.Collections.Generic.IEnumerator<float> Project(UnityEngine.Matrix4x4 matrix, 
            Transform goTransform, Quaternion goRotation)
        {
            matrix.SetTRS(Vector3.zero, Quaternion.FromToRotation(forwardVector, upVector) * goRotation, new Vector3(1,1,1));
            return ProjectTriangles(Triangles, matrix);
        }

        public ForwardUpProjection(MeshEditSession editor, List<Triangle> triangles, bool normalize, bool alongGameObject, Vector3 forwardVector, Vector3 upVector) : base(editor, triangles, normalize, alongGameObject)
        {
            this.forwardVector = forwardVector;
            this.upVector = upVector;
        }
    }
}

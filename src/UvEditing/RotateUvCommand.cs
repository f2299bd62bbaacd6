/*
 * Rotates the UV points of a set of edges by handing every step to a RotatePointsCommand built
 * over the edges' vertices.
 */
using System.Collections.Generic;
using App.Widgets;
using Core;

namespace UvEditing
{
    public class RotateUvCommand : UvCommand
    {
        private RotatePointsCommand rotateCommand;

        public RotateUvCommand(List<Edge> lines, float angle, float x, UnityEngine.Vector2 pivotPoint)
        {
            List<ControlPoint> list = SegmentMath.GetEdgeVertices(lines);

            rotateCommand = new RotatePointsCommand(list, angle, x, pivotPoint);
        }

        public override IEnumerator<float> Run()
        {
            return rotateCommand.Run();
        }

        public override void Execute()
        {
            rotateCommand.Execute();
        }

        public override SelectionFlags GetKind()
        {
            return rotateCommand.GetKind();
        }

        public override EventPhase GetResult()
        {
            return rotateCommand.GetResult();
        }

        /// <summary>
        /// Adds to the wrapped command's rotation, so the angle can be adjusted after creation.
        /// </summary>
        public void Rotate(float amount)
        {
            rotateCommand.RotateBy(amount);
        }
    }

}

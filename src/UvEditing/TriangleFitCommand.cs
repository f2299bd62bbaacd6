/*
 * Fits a triangle selection by building a CompositeCommand from a MoveCommand2 by the negated
 * bounds origin and a ScaleFacesCommand by one uniform factor about (0, 0). Run returns the
 * composite's progress, and Execute forwards to it.
 */
using App.Widgets;
using Core;
using System.Collections.Generic;
using UnityEngine;

namespace UvEditing
{
    public class TriangleFitCommand : UvCommand
    {
        private List<Triangle> triangles;
        private CompositeCommand compositeCommand;
        private float scale;
        public TriangleFitCommand(List<Triangle> triangles)
        {
            this.triangles = triangles;
        }
        public float GetScale()
        {
            return this.scale;
        }
        public override IEnumerator<float> Run()
        {
            Rect? rect = TriangleSelection.GetBounds(this.triangles);
            if (rect.HasValue)
            {
                Rect value = rect.Value;
                float scaleX = 1f / value.width;
                float scaleY = 1f / value.height;
                // Taking the smaller factor keeps the aspect ratio and lets the longer side set
                // the size. Example: bounds 0.5 wide and 0.25 high give 2 and 4, so scale is 2. A
                // zero width makes scaleX infinite, so the height decides.
                this.scale = ((scaleX < scaleY) ? scaleX : scaleY);
                this.compositeCommand = new CompositeCommand();
                MoveCommand2 command = new MoveCommand2(this.triangles, new Vector2(-value.x, -value.y));
                this.compositeCommand.Add(command);
                ScaleFacesCommand command2 = new ScaleFacesCommand(this.triangles, new Vector2(this.scale, this.scale), new Vector2(0f, 0f));
                this.compositeCommand.Add(command2);
                return this.compositeCommand.Run();
            }
            // With no bounds the composite stays null, so Execute does nothing and GetScale
            // returns 0 or the value from an earlier Run.
            return null;
        }
        public override void Execute()
        {
            if (this.compositeCommand != null)
            {
                this.compositeCommand.Execute();
            }
        }
        public override SelectionFlags GetKind()
        {
            return SelectionFlags.Value2 | SelectionFlags.Value4;
        }
    }
}

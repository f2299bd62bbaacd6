/*
 * Immediate-mode helpers that draw flat shapes at z = 0, using whatever GL matrices and material
 * pass the caller has already set; each call opens and closes its own GL block.
 */
using UnityEngine;

namespace UvEditing
{
public class GLDrawing
{
    public static void DrawRectOutline(float x1, float y1, float x2, float y2, Color color)
    {
        GL.Begin(GL.LINES);
        GL.Color(color);
        // LINES takes vertices in pairs, so these eight vertices make four separate edges: along
        // y1, along y2, along x2, then along x1.
        GL.Vertex3(x1, y1, 0);
        GL.Vertex3(x2, y1, 0);
        GL.Vertex3(x1, y2, 0);
        GL.Vertex3(x2, y2, 0);
        GL.Vertex3(x2, y1, 0);
        GL.Vertex3(x2, y2, 0);
        GL.Vertex3(x1, y1, 0);
        GL.Vertex3(x1, y2, 0);
        GL.End();
    }
    public static void DrawLine(float x1, float y1, float x2, float y2, Color color)
    {
        GL.Begin(GL.LINES);
        GL.Color(color);
        GL.Vertex3(x1, y1, 0);
        GL.Vertex3(x2, y2, 0);
        GL.End();
    }
    public static void DrawRectFilled(float x1, float y1, float x2, float y2, Color color)
    {
        GL.Begin(GL.QUADS);
        GL.Color(color);
        GL.Vertex3(x1, y1, 0);
        GL.Vertex3(x2, y1, 0);
        GL.Vertex3(x2, y2, 0);
        GL.Vertex3(x1, y2, 0);
        GL.End();
    }
}
}

/*
 * Draws a UV layout of control points, edges and triangles with Unity's immediate-mode GL calls,
 * plus GUI labels that show indices and lengths. The colors are hex strings read from the
 * EditorSettings singleton, once when the object is built and again on each LoadColors call. The
 * 2D methods place an element at (PosX * scaleX, InvertedY) and wrap a single GL.Begin/GL.End
 * batch around their loop. The 3D methods use the Position of the first vertex behind each point
 * instead. Filtering ANDs each element's Flags with a LayoutOptions mask. Only DrawVertexMarkers
 * sets a material itself, and it restores the default scene material afterwards.
 */
using System.Collections.Generic;

using UnityEngine;

using App.Widgets;

using UvEditing;

namespace Core
{
    /// <summary>
    /// UV表示描画クラス
    /// </summary>
    public class UvDrawer
    {
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color VertexColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color SelectedVertexColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color EdgeColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color SelectedEdgeColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color FaceColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color SelectedFaceColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color PivotColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color SnapColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color GridColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color LabelColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color HoverColor;
        /// <summary>
        /// Editor Settingsの各カラー
        /// </summary>
        public Color BackgroundColor;

        /// <summary>
        /// Editor Settingsの各色を取得する
        /// </summary>
        public UvDrawer()
        {
            // Loads the colors at construction so the fields hold the settings values before the
            // first draw; otherwise each would stay at the default Color.
            this.LoadColors();
        }

        /// <summary>
        /// Editor Settingsの各色を再読み込み
        /// </summary>
        public void LoadColors()
        {
            // Each field reads a fixed SettingKey, and the keys do not follow field order
            // (HoverColor reads Value67, between PivotColor and SnapColor), so keep each pairing
            // intact when adding or reordering fields.
            this.VertexColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value60)
                );
            this.SelectedVertexColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value61)
                );
            this.EdgeColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value62)
                );
            this.SelectedEdgeColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value63)
                );
            this.FaceColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value64)
                );
            this.SelectedFaceColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value65)
                );
            this.PivotColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value66)
                );
            this.SnapColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value68)
                );
            this.GridColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value69)
                );
            this.LabelColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value70)
                );
            this.HoverColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value67)
                );
            this.BackgroundColor = ColorUtility.FromHex(
                    EditorSettings.Instance().GetSetting<string>(SettingKey.Value72)
                );
        }

        /// <summary>
        /// 点表示処理
        /// </summary>
        /// <param name="points">頂点データリスト</param>
        /// <param name="size">点の大きさ</param>
        /// <param name="scaleX">展開方向の寸法</param>
        /// <param name="color">色</param>
        public void DrawVertexSquares(List<ControlPoint> points, float size, float scaleX, Color color)
        {
            // QUADS mode takes vertices four at a time, so each point must emit exactly four
            // corners, or later squares would be stitched across neighbouring points.
            GL.Begin(GL.QUADS);
            GL.Color(color);
            // Iterates from last to first; the order only decides which square ends up on top
            // where squares overlap.
            for (int i = points.Count - 1; i >= 0; i--)
            {
                ControlPoint point = points[i];

                // The square is 2 * size wide, centred on the point, and only X is scaled.
                // Example: PosX 0.5, scaleX 400, InvertedY 100 and size 3 give corners from (197,
                // 97) to (203, 103).
                float left = point.PosX * scaleX - size;
                float bottom = point.InvertedY - size;
                float right = point.PosX * scaleX + size;
                float top = point.InvertedY + size;
                // Corners go bottom-left, bottom-right, top-right, top-left, so the quad's outline
                // does not cross itself.
                GL.Vertex3(left, bottom, 0);
                GL.Vertex3(right, bottom, 0);
                GL.Vertex3(right, top, 0);
                GL.Vertex3(left, top, 0);
            }
            GL.End();
        }

        /// <summary>
        /// 点表示処理
        /// </summary>
        /// <param name="points">頂点データリスト</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="size">点の大きさ</param>
        /// <param name="scaleX">展開方向の寸法</param>
        /// <param name="color">色</param>
        public void DrawFilteredVertexSquares(List<ControlPoint> points, LayoutOptions filter, float size, float scaleX, Color color)
        {
            GL.Begin(GL.QUADS);
            GL.Color(color);
            for (int i = points.Count - 1; i >= 0; i--)
            {
                ControlPoint point = points[i];

                // A point is drawn when it shares any bit with the filter, so a zero filter draws
                // nothing.
                if ((point.Flags & filter) != 0)
                {
                    float left = point.PosX * scaleX - size;
                    float bottom = point.InvertedY - size;
                    float right = point.PosX * scaleX + size;
                    float top = point.InvertedY + size;
                    GL.Vertex3(left, bottom, 0);
                    GL.Vertex3(right, bottom, 0);
                    GL.Vertex3(right, top, 0);
                    GL.Vertex3(left, top, 0);
                }
            }
            GL.End();
        }

        /// <summary>
        /// 点情報表示処理
        /// </summary>
        /// <param name="points">頂点データリスト</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="matrix">表示位置変換行列</param>
        public void DrawEdgeLabels(List<ControlPoint> points, LayoutOptions filter, Matrix4x4 matrix)
        {
            // The push and pop around the loop leave the GL matrix stack as it was when the method
            // returns.
            GL.PushMatrix();
            for (int i = points.Count - 1; i >= 0; i--)
            {
                ControlPoint point = points[i];
                // 表示選択フィルター
                if ((point.Flags & filter) != 0)
                {
					// matrix maps the unscaled (PosX, InvertedY) to GUI coordinates. Unlike in the
					// drawing methods, scaleX is not applied here, so any horizontal scaling has
					// to come from matrix.
					Vector3 labelPosition = matrix.MultiplyPoint(new Vector3(point.PosX,point.InvertedY,0)); 
                    // 名前表示
                    string linkNum = "";
                    // Builds the edge indices and then the neighbour indices, each list in reverse
                    // order and comma-separated, with a semicolon between them. Example: edges
                    // with Index 4 and 7 and one neighbour with Index 2 give "7,4;2".
                    for (int j = point.Edges.Count - 1; j >= 0; j--)
                    {
                        // No comma follows j == 0, the last item written, so there is no trailing
                        // comma; an empty list writes nothing.
                        linkNum += point.Edges[j].Index + ((j == 0) ? "" : ",");
                    }
                    linkNum += ";";
                    for (int j = point.Neighbours.Count - 1; j >= 0; j--)
                    {
                        linkNum += point.Neighbours[j].Index + ((j == 0) ? "" : ",");
                    }
                    // The label reads Id(vertexCount;edges;neighbours), for example "12(2;7,4;2)",
                    // in a fixed 200 by 20 box at the transformed position.
                    GUI.Label(new Rect(labelPosition.x, labelPosition.y, 200, 20),
                        point.Id.ToString() + "(" +
                        point.Vertices.Count + ";" +
                        linkNum + ")"
                    );
                }
            }
            GL.PopMatrix();
        }

        /// <summary>
        /// 線表示処理
        /// </summary>
        /// <param name="edges">線</param>
        /// <param name="scaleX">展開方向の寸法</param>
        /// <param name="color">色</param>
        public void DrawEdgeLines(List<Edge> edges, float scaleX, Color color)
        {
            // LINES mode pairs vertices, so each edge must emit exactly two.
            GL.Begin( GL.LINES );
            GL.Color( color );
            for (int i = edges.Count - 1; i >= 0; i--)
            {
                Edge edge = edges[i];
                ControlPoint start = edge.Start;
                ControlPoint end = edge.End;
                GL.Vertex3( start.PosX * scaleX, start.InvertedY, 0 );
                GL.Vertex3( end.PosX * scaleX, end.InvertedY, 0 );
            }
            GL.End();
        }

        /// <summary>
        /// 線表示処理
        /// </summary>
        /// <param name="edges">線</param>
        /// <param name="scaleX">展開方向の寸法</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="color">色</param>
        public void DrawFilteredEdgeLines(List<Edge> edges, float scaleX, LayoutOptions filter, Color color)
        {
            GL.Begin( GL.LINES );
            GL.Color( color );
            for (int i = edges.Count - 1; i >= 0; i--)
            {
                Edge edge = edges[i];
                // Skips edges that share no bit with the filter.
                if ((edge.Flags & filter) == 0) continue;
                ControlPoint start = edge.Start;
                ControlPoint end = edge.End;
                GL.Vertex3( start.PosX * scaleX, start.InvertedY, 0 );
                GL.Vertex3( end.PosX * scaleX, end.InvertedY, 0 );
            }
            GL.End();
        }

        /// <summary>
        /// 境界線表示処理
        /// </summary>
        /// <param name="edges">線</param>
        /// <param name="scaleX">展開方向の寸法</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="color">色</param>
        public void DrawBoundaryEdgeLines(List<Edge> edges, float scaleX, LayoutOptions filter, Color color)
        {
            GL.Begin( GL.LINES );
            GL.Color( color );
            for (int i = edges.Count - 1; i >= 0; i--)
            {
                Edge edge = edges[i];
                // Treats an edge used by exactly one triangle as a border of the layout. Edges
                // shared by two or more triangles, or used by none, are skipped before the filter
                // is checked.
                if (edge.Triangles.Count != 1)
                {
                    continue;
                }
                if ((edge.Flags & filter) == 0) continue;
                ControlPoint start = edge.Start;
                ControlPoint end = edge.End;
                GL.Vertex3( start.PosX * scaleX, start.InvertedY, 0 );
                GL.Vertex3( end.PosX * scaleX, end.InvertedY, 0 );
            }
            GL.End();
        }

        /// <summary>
        /// 線情報表示処理
        /// </summary>
        /// <param name="edges">線</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="matrix">表示位置変換行列</param>
        public void DrawEdgeLabels(List<Edge> edges, LayoutOptions filter, Matrix4x4 matrix)
        {
            GL.PushMatrix();
            for (int i = edges.Count - 1; i >= 0; i--)
            {
                Edge edge = edges[i];
                // 表示選択フィルター
                if ((edge.Flags & filter) != 0)
                {
                    ControlPoint start = edge.Start;
                    ControlPoint end = edge.End;
                    // The text is the distance between the two points' Position values, then the
                    // distance between their first vertices' Position values, each to four
                    // decimals, for example "0.2500 = 1.0000". Each endpoint needs at least one
                    // vertex.
                    string lengthText = ( end.Position - start.Position ).magnitude.ToString( "F4" ) + " = " + ( end.Vertices[0].Position - start.Vertices[0].Position ).magnitude.ToString( "F4" );
                    // Anchors the label at the edge midpoint: endpoints (0,0) and (10,4) place it
                    // at (5,2) before the matrix is applied.
                    Vector3 labelPosition = matrix.MultiplyPoint( new Vector3( ( start.PosX + end.PosX ) / 2, ( start.InvertedY + end.InvertedY ) / 2, 0 ) );
                    GUI.Label(new Rect(labelPosition.x, labelPosition.y, 100, 20 ), lengthText );
                }
            }
            GL.PopMatrix();
        }

        /// <summary>
        /// 線表示処理
        /// </summary>
        /// <param name="points">頂点データリスト</param>
        /// <param name="color">色</param>
        public void DrawBoundaryVertices(List<ControlPoint> points, Color color)
        {
            // Returns early because points[0] below would throw on an empty list.
            if (points.Count == 0) return;
            GL.Begin( GL.LINES );
            GL.Color( color );
            // Draws a segment between each pair of consecutive points, using unscaled positions. A
            // single point yields only the closing zero-length segment.
            for (int i = points.Count - 1; i > 0; i--)
            {
                ControlPoint current = points[i];
                ControlPoint previous = points[i - 1];
                GL.Vertex3( current.PosX, current.InvertedY, 0 );
                GL.Vertex3( previous.PosX, previous.InvertedY, 0 );
            }
            // The closing segment joins the first and last points so the list forms a closed loop:
            // for points A, B, C the lines are C-B, B-A and A-C.
            GL.Vertex3( points[0].PosX, points[0].InvertedY, 0 );
            GL.Vertex3( points[points.Count - 1].PosX, points[points.Count - 1].InvertedY, 0 );
            GL.End();
        }

        /// <summary>
        /// 面表示処理
        /// </summary>
        /// <param name="faces">面</param>
        /// <param name="scaleX">展開方向の寸法</param>
        /// <param name="color">色</param>
        public void DrawEdgeLines(List<Triangle> faces, float scaleX, Color color)
        {
            // TRIANGLES mode takes vertices three at a time, so each face emits Corner0, Corner1
            // and Corner2 in that order.
            GL.Begin( GL.TRIANGLES );
            GL.Color( color );
            for ( int i = faces.Count - 1; i >= 0; i-- )
            {
                Triangle face = faces[i];
                ControlPoint corner0 = face.Corner0;
                ControlPoint corner1 = face.Corner1;
                ControlPoint corner2 = face.Corner2;
                GL.Vertex3( corner0.PosX * scaleX, corner0.InvertedY, 0 );
                GL.Vertex3( corner1.PosX * scaleX, corner1.InvertedY, 0 );
                GL.Vertex3( corner2.PosX * scaleX, corner2.InvertedY, 0 );
            }
            GL.End();
        }

        /// <summary>
        /// 面表示処理
        /// </summary>
        /// <param name="faces">面</param>
        /// <param name="scaleX">展開方向の寸法</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="color">色</param>
        public void DrawFilteredEdgeLines(List<Triangle> faces, float scaleX, LayoutOptions filter, Color color)
        {
            GL.Begin(GL.TRIANGLES);
            GL.Color(color);
            for (int i = faces.Count - 1; i >= 0; i--)
            {
                Triangle face = faces[i];
                // Skips faces that share no bit with the filter, before their corners are read.
                if ((face.Flags & filter) == 0) continue;

                ControlPoint corner0 = face.Corner0;
                ControlPoint corner1 = face.Corner1;
                ControlPoint corner2 = face.Corner2;
                GL.Vertex3(corner0.PosX * scaleX, corner0.InvertedY, 0);
                GL.Vertex3(corner1.PosX * scaleX, corner1.InvertedY, 0);
                GL.Vertex3(corner2.PosX * scaleX, corner2.InvertedY, 0);
            }
            GL.End();
        }

        /// <summary>
        /// 面情報表示処理
        /// </summary>
        /// <param name="faces">面</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="matrix">表示位置変換行列</param>
        public void DrawEdgeLabels(List<Triangle> faces, LayoutOptions filter, Matrix4x4 matrix)
        {
            GL.PushMatrix();
            for (int i = faces.Count - 1; i >= 0; i--)
            {
                Triangle face = faces[i];
                // 表示選択フィルター
                if ((face.Flags & filter) != 0)
                {
                    ControlPoint corner0 = face.Corner0;
                    ControlPoint corner1 = face.Corner1;
                    ControlPoint corner2 = face.Corner2;
					// Anchors the label at the centroid of the corners: (0,0), (6,0) and (0,3)
					// place it at (2,1) before the matrix is applied. The text is Index(corner
					// Ids;edge Indices), for example "5(1,2,3;8,9,10)".
					Vector3 labelPosition = matrix.MultiplyPoint(new Vector3((corner0.PosX + corner1.PosX + corner2.PosX) / 3, (corner0.InvertedY + corner1.InvertedY + corner2.InvertedY) / 3,0)); 
                    // 名前表示
                    GUI.Label(new Rect(labelPosition.x, labelPosition.y, 100, 20),
                              face.Index  + "(" +
                              face.Corner0.Id + "," +
                              face.Corner1.Id + "," +
                              face.Corner2.Id +";"+
                              face.Edge0.Index + "," +
                              face.Edge1.Index + "," +
                              face.Edge2.Index +")"
                             );
                }
            }
            GL.PopMatrix();
        }

        /// <summary>
        /// 点表示処理
        /// </summary>
        /// <param name="points">頂点データリスト</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="color">色</param>
        /// <param name="matrix">変換行列</param>
        /// <param name="right">カメラ右方向</param>
        /// <param name="up">カメラ上方向</param>
        /// <param name="cameraPosition">カメラ位置</param>
        public void DrawVertexMarkers(List<ControlPoint> points, LayoutOptions filter, Color color, Matrix4x4 matrix, Vector3 right, Vector3 up, Vector3 cameraPosition)
        {
            // Sets the scene vertex material for the marker quads. The default scene material is
            // set again after GL.End, so later GL drawing does not keep the vertex material.
            MaterialCache.Instance().GetSceneVertexMaterial().SetPass(0);
            GL.Begin(GL.QUADS);
            GL.Color(color);
            for ( int i = points.Count - 1; i >= 0; i-- )
            {
                ControlPoint point = points[ i ];
                if ( ( point.Flags & filter ) == 0 ) continue;
                // Uses the first vertex's 3D position transformed by matrix, so each point drawn
                // needs at least one vertex.
                Vector3 position = matrix.MultiplyPoint( point.Vertices[ 0 ].Position );
                // Marker size grows linearly with camera distance, so markers keep a roughly
                // steady size on screen. At distance 10 the scale is 0.03.
                float scale = Vector3.Distance( position, cameraPosition ) * 0.003f;
	            // Offsets the corners along the camera's right and up vectors so the quad faces
	            // the camera. The order is top-right, top-left, bottom-left, bottom-right.
	            GL.Vertex( position +  ( right + up ) * scale );
                GL.Vertex( position + ( -right + up ) * scale );
                GL.Vertex( position + ( -right - up ) * scale );
                GL.Vertex( position +  ( right - up ) * scale );
            }
            GL.End();
            MaterialCache.Instance().GetDefaultSceneMaterial().SetPass( 0 );
        }

        /// <summary>
        /// 線表示処理
        /// </summary>
        /// <param name="edges">線</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="color">色</param>
        public void DrawEdgeVertices(List<Edge> edges, LayoutOptions filter, Color color)
        {
            GL.Begin( GL.LINES );
            GL.Color( color );
            for (int i = edges.Count - 1; i >= 0; i--)
            {
                Edge edge = edges[i];
                if ((edge.Flags & filter) == 0) continue;
                // Uses the first-vertex positions of the points returned by GetPoint(0) and
                // GetPoint(1) as they are, with no matrix or scaleX.
                GL.Vertex(edge.GetPoint(0).Vertices[0].Position);
                GL.Vertex(edge.GetPoint(1).Vertices[0].Position);
            }
            GL.End();
        }

        /// <summary>
        /// 線表示処理
        /// </summary>
        /// <param name="edges">線</param>
        /// <param name="color">色</param>
        public void DrawBoundaryVertices(List<Edge> edges, Color color)
        {
            GL.Begin(GL.LINES);
            GL.Color(color);
            for (int i = edges.Count - 1; i >= 0; i--)
            {
                Edge edge = edges[i];
                // Uses the same one-triangle border rule as the 2D version, but with no flag
                // filter.
                if (edge.Triangles.Count != 1)
                {
                    continue;
                }
                GL.Vertex(edge.GetPoint(0).Vertices[0].Position);
                GL.Vertex(edge.GetPoint(1).Vertices[0].Position);
            }
            GL.End();
        }

        /// <summary>
        /// 面表示処理
        /// </summary>
        /// <param name="faces">面</param>
        /// <param name="filter">表示選択フィルター</param>
        /// <param name="color">色</param>
        public void DrawEdgeVertices(List<Triangle> faces, LayoutOptions filter, Color color )
        {
            GL.Begin(GL.TRIANGLES);
            GL.Color(color);
            for ( int i = faces.Count - 1; i >= 0; i-- )
            {
                Triangle face = faces[ i ];
                if ( ( face.Flags & filter ) == 0 ) continue;
                // Uses each face's GetVertex positions directly, with no transform.
                GL.Vertex(face.GetVertex(0).Position);
                GL.Vertex(face.GetVertex(1).Position);
                GL.Vertex(face.GetVertex(2).Position);
            }
            GL.End();
        }
    }
}

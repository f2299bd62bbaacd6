/*
 * Writes the sessions' meshes held by CommandRunner to disk as ASCII FBX, OBJ or mesh assets, and
 * their UV layout as SVG lines or a rendered PNG. Each file exporter builds its whole output in
 * memory and hands the bytes to SaveBytes. SaveBytes asks for a path, remembers it under a
 * settings key and imports the file when it lands inside the project. The FBX and OBJ writers
 * overwrite each vertex's Index before writing faces, because faces are written by reading those
 * indices back through each triangle's vertices. ExportMeshAssets instead saves a copy of each
 * mesh as an asset and can rebind the scene object to that copy.
 */
using UnityEngine; using UnityEditor; using System; using System.IO; using System.Text; using System.Linq; using System.Collections.Generic;
using Core;
using App.Widgets;
using EditorSettings = Core.EditorSettings;
using ColorUtility = Core.ColorUtility;

namespace UvEditing
{
public class MeshExporter
{
    /// <summary>
    /// Builds an FBX 7.2 text document holding one Geometry object and one Model object for each
    /// session, in session order. A Connections section then ties each Model to the root and each
    /// Geometry to its Model.
    /// </summary>
    public static void ExportFbx()
    {
        var sessions = CommandRunner.Instance().Sessions;
        var builder = new StringBuilder();
        builder.AppendLine("; FBX 7.2.0 project file");
        builder.AppendLine("; Copyright (C) 1997-2010 Autodesk Inc. and/or its licensors.");
        builder.AppendLine("; All rights reserved.");
        builder.AppendLine("; ----------------------------------------------------");
        builder.AppendLine("");
        builder.AppendLine("FBXHeaderExtension:  ");
        builder.AppendLine("{");
        builder.AppendLine("\tFBXHeaderVersion: 1003");
        builder.AppendLine("\tFBXVersion: 7200");
        builder.AppendLine("}");
        builder.AppendLine("GlobalSettings:");
        builder.AppendLine("{");
        builder.AppendLine("\tVersion: 1000");
        builder.AppendLine("\tProperties70:");
        builder.AppendLine("\t{");
        builder.AppendLine("\t\tP: \"UpAxis\", \"int\", \"Integer\", \"\",1");
        builder.AppendLine("\t\tP: \"UpAxisSign\", \"int\", \"Integer\", \"\",1");
        builder.AppendLine("\t\tP: \"FrontAxis\", \"int\", \"Integer\", \"\",2");
        builder.AppendLine("\t\tP: \"FrontAxisSign\", \"int\", \"Integer\", \"\",1");
        builder.AppendLine("\t\tP: \"CoordAxis\", \"int\", \"Integer\", \"\",0");
        builder.AppendLine("\t\tP: \"CoordAxisSign\", \"int\", \"Integer\", \"\",1");
        builder.AppendLine("\t\tP: \"OriginalUpAxis\", \"int\", \"Integer\", \"\",2");
        builder.AppendLine("\t\tP: \"OriginalUpAxisSign\", \"int\", \"Integer\", \"\",1");
        builder.AppendLine("\t\tP: \"UnitScaleFactor\", \"double\", \"Number\", \"\",1");
        builder.AppendLine("\t\tP: \"OriginalUnitScaleFactor\", \"double\", \"Number\", \"\",1");
        builder.AppendLine("\t}");
        builder.AppendLine("}");
        builder.AppendLine("");
        builder.AppendLine("; Object definitions");
        builder.AppendLine(";------------------------------------------------------------------");
        builder.AppendLine("");
        builder.AppendLine("Definitions:");
        builder.AppendLine("{");
        builder.AppendLine("\tVersion: 100");
        builder.AppendLine("\tCount: 3");
        builder.AppendLine("\tObjectType: \"GlobalSettings\"");
        builder.AppendLine("\t{");
        builder.AppendLine("\t\tCount: 1");
        builder.AppendLine("\t}");
        builder.AppendLine("\tObjectType: \"Model\" ");
        builder.AppendLine("\t{");
        builder.AppendLine("\t\tCount: 1");
        builder.AppendLine("\t}");
        builder.AppendLine("\tObjectType: \"Geometry\" ");
        builder.AppendLine("\t{");
        builder.AppendLine("\t\tCount: " + sessions.Count);
        builder.AppendLine("\t}");
        builder.AppendLine("}");
        builder.AppendLine("");
        builder.AppendLine("; Object properties");
        builder.AppendLine(";------------------------------------------------------------------");
        builder.AppendLine("");
        builder.AppendLine("Objects: ");
        builder.AppendLine("{");
        for (int i = 0; i < sessions.Count; i++)
        {
            var session = sessions[i];
            var vertices = session.Vertices;
            var triangles = session.Triangles;
            // Ids come in pairs per session, with Model 2i+1 and Geometry 2i+2: session 0 gets 1
            // and 2, session 1 gets 3 and 4.
            builder.AppendLine("\tGeometry: " + (1 + i * 2 + 1) + ", \"Geometry::\", \"Mesh\"");
            builder.AppendLine("\t{");
            builder.AppendLine("\t\tGeometryVersion: 124");
            builder.AppendLine("\t\tVertices: *" + (vertices.Count * 3));
            builder.AppendLine("\t\t{");
            builder.Append("\t\t\ta: ");
            for (int j = 0; j < vertices.Count; j++)
            {
                var vertex = vertices[j];
                // Index is set to the vertex's place in this session's list. The
                // PolygonVertexIndex loop below reads it back through each triangle's vertices, so
                // this assignment has to happen first.
                vertex.Index = j;
                if (j != 0)
                    builder.Append(",");
                builder.Append(FormattableString.Invariant($"{vertex.Position.x},{vertex.Position.y},{vertex.Position.z}"));
            }
            builder.AppendLine("");
            builder.AppendLine("\t\t}");
            builder.AppendLine("\t\tPolygonVertexIndex: *" + (triangles.Count * 3));
            builder.AppendLine("\t\t{");
            builder.Append("\t\t\ta: ");
            for (int j = 0; j < triangles.Count; j++)
            {
                var triangle = triangles[j];
                if (j != 0)
                    builder.Append(",");
                // FBX marks the last index of each polygon by storing it bitwise-negated, and XOR
                // with -1 is that negation. A closing index of 5 is written as -6, so every
                // triangle ends on a negative number.
                builder.Append(FormattableString.Invariant($"{triangle.Vertex0.Index},{triangle.Vertex1.Index},{triangle.Vertex2.Index ^ -1}"));
            }
            builder.AppendLine("");
            builder.AppendLine("\t\t}");
            // Normals are written per triangle corner: three floats for each of three corners. Two
            // triangles therefore give 18 values, matching the count in the header line.
            if (session.HasNormals)
            {
                builder.AppendLine("\t\tLayerElementNormal: 0");
                builder.AppendLine("\t\t{");
                builder.AppendLine("\t\t\tVersion: 101");
                builder.AppendLine("\t\t\tName: \"\"");
                builder.AppendLine("\t\t\tMappingInformationType: \"ByPolygonVertex\"");
                builder.AppendLine("\t\t\tReferenceInformationType: \"Direct\"");
                builder.AppendLine("\t\t\tNormals: *" + (triangles.Count * 3 * 3));
                builder.AppendLine("\t\t\t{");
                builder.Append("\t\t\t\ta: ");
                for (int j = 0; j < triangles.Count; j++)
                {
                    var triangle = triangles[j];
                    for (int corner = 0; corner < 3; corner++)
                    {
                        var vertex = triangle.GetVertex(corner);
                        // Only the very first value of the array goes without a leading comma, so
                        // the test checks both the triangle and the corner.
                        if (j != 0 || corner != 0)
                            builder.Append(",");
                        builder.Append(FormattableString.Invariant($"{vertex.Normal.x},{vertex.Normal.y},{vertex.Normal.z}"));
                    }
                }
                builder.AppendLine("");
                builder.AppendLine("\t\t\t}");
                builder.AppendLine("\t\t}");
            }
            // Each UV channel present among the first four gets its own element, named with a
            // 1-based suffix: channel 0 becomes UVChannel_1.
            for (int channel = 0; channel < 4; channel++)
                if (session.HasUvChannel(channel))
                {
                    builder.AppendLine("\t\tLayerElementUV: " + channel);
                    builder.AppendLine("\t\t{");
                    builder.AppendLine("\t\t\tVersion: 101");
                    builder.AppendLine("\t\t\tName: \"UVChannel_" + (channel + 1) + "\"");
                    builder.AppendLine("\t\t\tMappingInformationType: \"ByPolygonVertex\"");
                    builder.AppendLine("\t\t\tReferenceInformationType: \"IndexToDirect\"");
                    builder.AppendLine("\t\t\tUV: *" + (triangles.Count * 3 * 2));
                    builder.AppendLine("\t\t\t{");
                    builder.Append("\t\t\t\ta: ");
                    // UVs are copied per corner rather than per vertex, so a vertex shared by
                    // several triangles appears once for each use.
                    for (int t = 0; t < triangles.Count; t++)
                        for (int corner = 0; corner < 3; corner++)
                        {
                            var uv = triangles[t].GetVertex(corner).GetUV(channel);
                            if (t != 0 || corner != 0)
                                builder.Append(",");
                            builder.Append(FormattableString.Invariant($"{uv.x},{uv.y}"));
                        }
                    builder.AppendLine("");
                    builder.AppendLine("\t\t\t}");
                    builder.AppendLine("\t\t\tUVIndex: *" + (triangles.Count * 3));
                    builder.AppendLine("\t\t\t{");
                    builder.Append("\t\t\t\ta: ");
                    // The UV array above already lists one entry per corner in order, so UVIndex
                    // is just the running corner number: triangle 2 maps to 6,7,8.
                    for (int t = 0; t < triangles.Count; t++)
                    {
                        if (t != 0)
                            builder.Append(",");
                        builder.Append(t * 3 + "," + (t * 3 + 1) + "," + (t * 3 + 2));
                    }
                    builder.AppendLine("");
                    builder.AppendLine("\t\t\t}");
                    builder.AppendLine("\t\t}");
                }
            // Layer 0 refers to the normal element and to the UV element with TypedIndex 0, each
            // only when present. UV channels 1 to 3 each get a layer of their own below, with the
            // layer number equal to the channel.
            builder.AppendLine("\t\tLayer: 0 ");
            builder.AppendLine("\t\t{");
            builder.AppendLine("\t\t\tVersion: 100");
            if (session.HasNormals)
            {
                builder.AppendLine("\t\t\tLayerElement:");
                builder.AppendLine("\t\t\t{");
                builder.AppendLine("\t\t\t\tType: \"LayerElementNormal\"");
                builder.AppendLine("\t\t\t\tTypedIndex: 0");
                builder.AppendLine("\t\t\t}");
            }
            if (session.HasUv0)
            {
                builder.AppendLine("\t\t\tLayerElement:");
                builder.AppendLine("\t\t\t{");
                builder.AppendLine("\t\t\t\tType: \"LayerElementUV\"");
                builder.AppendLine("\t\t\t\tTypedIndex: 0");
                builder.AppendLine("\t\t\t}");
            }
            builder.AppendLine("\t\t}");
            for (int channel = 1; channel < 4; channel++)
                if (session.HasUvChannel(channel))
                {
                    builder.AppendLine("\t\tLayer: " + channel);
                    builder.AppendLine("\t\t{");
                    builder.AppendLine("\t\t\tVersion: 100");
                    builder.AppendLine("\t\t\tLayerElement:");
                    builder.AppendLine("\t\t\t{");
                    builder.AppendLine("\t\t\t\tType: \"LayerElementUV\"");
                    builder.AppendLine("\t\t\t\tTypedIndex: " + channel);
                    builder.AppendLine("\t\t\t}");
                    builder.AppendLine("\t\t}");
                }
            builder.AppendLine("\t}");
            builder.AppendLine("\tModel: " + (1 + i * 2) + ", \"Model::" + session.Mesh.name + "\", \"Mesh\"");
            builder.AppendLine("\t{");
            builder.AppendLine("\t\tVersion: 232");
            builder.AppendLine("\t\tProperties70:");
            builder.AppendLine("\t\t{");
            // Rotation and translation come from the Source object's world transform, as Euler
            // angles and position. A session with no Source is exported at the origin with no
            // rotation.
            var rotation = session.Source == null ? Vector3.zero : session.Source.transform.rotation.eulerAngles;
            builder.AppendLine("\t\t\tP: \"PreRotation\", \"Vector3D\", \"Vector\", \"\"," + FormattableString.Invariant($"{rotation.x},{rotation.y},{rotation.z}"));
            builder.AppendLine("\t\t\tP: \"RotationActive\", \"bool\", \"\", \"\",1");
            builder.AppendLine("\t\t\tP: \"InheritType\", \"enum\", \"\", \"\",1");
            builder.AppendLine("\t\t\tP: \"ScalingMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            builder.AppendLine("\t\t\tP: \"DefaultAttributeIndex\", \"int\", \"Integer\", \"\",0");
            var position = session.Source == null ? Vector3.zero : session.Source.transform.position;
            builder.AppendLine("\t\t\tP: \"Lcl Translation\", \"Lcl Translation\", \"\", \"A\"," + FormattableString.Invariant($"{position.x},{position.y},{position.z}"));
            builder.AppendLine("\t\t\tP: \"MaxHandle\", \"int\", \"Integer\", \"UH\",2");
            builder.AppendLine("\t\t}");
            builder.AppendLine("\t\tMultiLayer: 0");
            builder.AppendLine("\t\tMultiTake: 1");
            builder.AppendLine("\t\tShading: T");
            builder.AppendLine("\t\tCulling: \"CullingOff\"");
            builder.AppendLine("\t}");
        }
        builder.AppendLine("}");
        builder.AppendLine("");
        builder.AppendLine("; Object connections");
        builder.AppendLine(";------------------------------------------------------------------");
        builder.AppendLine("");
        builder.AppendLine("Connections:");
        builder.AppendLine("{");
        for (int i = 0; i < sessions.Count; i++)
        {
            var session = sessions[i];
            builder.AppendLine("\t;Model::" + session.Mesh.name + ", Model::RootNode");
            // Each Model hangs off root id 0, and its Geometry, one id higher, hangs off that
            // Model.
            builder.AppendLine("\tC: \"OO\", " + (1 + i * 2) + ", 0");
            builder.AppendLine("\t;Geometry::, Model::" + session.Mesh.name);
            builder.AppendLine("\tC: \"OO\", " + (1 + i * 2 + 1) + ", " + (1 + i * 2));
        }
        builder.AppendLine("}");
        // The ASCII encoding turns characters outside 7-bit ASCII, such as in a mesh name, into
        // '?'. Numbers are written in the invariant culture, so a decimal comma never breaks the
        // comma-separated arrays.
        var bytes = Encoding.ASCII.GetBytes(builder.ToString());
        SaveBytes(bytes, SettingKey.Value49, "Save to FBX", "model", "fbx");
    }
    /// <summary>
    /// Writes the sessions into one OBJ in reverse list order, each as a group named after its mesh
    /// with its own v, vn and vt lines. OBJ indices are 1-based and count across the whole file, so
    /// offset carries the running vertex total. If the first session written has 100 vertices, the
    /// next one starts at 101.
    /// </summary>
    public static void ExportObj()
    {
        var builder = new StringBuilder();
        var sessions = CommandRunner.Instance().Sessions;
        // Only one UV channel, chosen by a setting, is written as vt lines.
        var uvChannel = EditorSettings.Instance().GetSetting<int>(SettingKey.Value14);
        var offset = 1;
        for (var i = sessions.Count - 1; i >= 0; i--)
        {
            var count = 0;
            var session = sessions[i];
            var vertices = session.Vertices;
            for (var j = 0; j < vertices.Count; j++)
            {
                var vertex = vertices[j];
                // One Index serves for position, normal and UV. This works because each block
                // below writes exactly one line per vertex in the same order, while the normal
                // block writes nothing when the session has no normals.
                vertex.Index = offset + count;
                count++;
                var p = vertex.Position;
                builder.AppendLine(FormattableString.Invariant($"v {p.x:F5} {p.y:F5} {p.z:F5}"));
            }
            for (var j = 0; j < vertices.Count; j++)
            {
                var vertex = vertices[j];
                if (session.HasNormals)
                {
                    var n = vertex.Normal;
                    builder.AppendLine(FormattableString.Invariant($"vn {n.x:F5} {n.y:F5} {n.z:F5}"));
                }
            }
            for (var j = 0; j < vertices.Count; j++)
            {
                var vertex = vertices[j];
                var uv = vertex.GetUV(uvChannel);
                builder.AppendLine(FormattableString.Invariant($"vt {uv.x:F5} {uv.y:F5}"));
            }
            builder.AppendLine("g " + session.Mesh.name);
            var triangles = session.Triangles;
            for (var j = 0; j < triangles.Count; j++)
            {
                var t = triangles[j];
                // Each face corner is written as slash-separated references to that shared index:
                // three when normals exist, otherwise two.
                builder.Append("f " + t.Vertex0.Index + (session.HasNormals ? "/" + t.Vertex0.Index : "") + "/" + t.Vertex0.Index + " ");
                builder.Append(t.Vertex1.Index + (session.HasNormals ? "/" + t.Vertex1.Index : "") + "/" + t.Vertex1.Index + " ");
                builder.AppendLine(t.Vertex2.Index + (session.HasNormals ? "/" + t.Vertex2.Index : "") + "/" + t.Vertex2.Index);
            }
            offset += count;
        }
        var bytes = Encoding.ASCII.GetBytes(builder.ToString());
        SaveBytes(bytes, SettingKey.Value49, "Save to OBJ", "model", "obj");
    }
    /// <summary>
    /// Draws every entry of each session's Points list as an SVG line over a background rectangle
    /// of width by height units. Colours come from settings as eight hex digits with alpha first:
    /// for 80FF0000 the RGB part is FF0000 and the opacity 128/255, about 0.502. Each setting must
    /// hold at least two characters, or Substring throws.
    /// </summary>
    public static void ExportUvSvg(int width, int height)
    {
        var backColor = EditorSettings.Instance().GetSetting<string>(SettingKey.Value51);
        var lineColor = EditorSettings.Instance().GetSetting<string>(SettingKey.Value61);
        var backRgb = backColor.Substring(2);
        var lineRgb = lineColor.Substring(2);
        var backAlpha = (float)Convert.ToUInt32(backColor.Substring(0, 2), 16) / 255f;
        var lineAlpha = (float)Convert.ToUInt32(lineColor.Substring(0, 2), 16) / 255f;
        var builder = new StringBuilder();
        builder.AppendLine("<?xml version=\"1.0\" ?>");
        builder.AppendLine("<svg data-name=\"Layer 1\" id=\"UV\" width=\"" + width + "\" height=\"" + height + "\" viewBox=\"0 0 " + width + " " + height + "\" version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\">");
        builder.AppendLine("<defs><style type=\"text/css\">");
        // Opacity is formatted with the invariant culture, so the decimal separator is always a
        // point.
        builder.AppendLine("<![CDATA[ .line { fill: none; stroke: #" + lineRgb + "; opacity: " + lineAlpha.ToString(System.Globalization.CultureInfo.InvariantCulture) + "; stroke-linecap: round; stroke-linejoin: round; stroke-width: 1px; } ]]>");
        builder.AppendLine("</style></defs>");
        builder.AppendLine("<rect width=\"" + width + "\" height=\"" + height + "\" x=\"0\" y=\"0\" fill=\"#" + backRgb + "\" fill-opacity=\"" + backAlpha.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\" />");
        var sessions = CommandRunner.Instance().Sessions;
        for (var i = sessions.Count - 1; i >= 0; i--)
        {
            var edges = sessions[i].Points;
            for (var j = edges.Count - 1; j >= 0; j--)
            {
                var edge = edges[j];
                var start = edge.Start;
                var end = edge.End;
                // UV coordinates from 0 to 1 are scaled to pixels, and y is flipped because SVG y
                // grows downward: PosY 0.25 at height 512 gives y 384.
                builder.AppendLine(FormattableString.Invariant($"<line class=\"line\" x1=\"{start.PosX * width}\" y1=\"{(1 - start.PosY) * height}\" x2=\"{end.PosX * width}\" y2=\"{(1 - end.PosY) * height}\" />"));
            }
        }
        builder.AppendLine("</svg>");
        var bytes = Encoding.ASCII.GetBytes(builder.ToString());
        SaveBytes(bytes, SettingKey.Value54, "Save UV to SVG", "uv", "svg");
    }
    /// <summary>
    /// Renders the UV layout into a temporary linear ARGB32 render texture with the same edge and
    /// vertex drawing calls, reads the pixels back and saves them as PNG.
    /// </summary>
    public static void ExportUvPng(UvEditorView view, int width, int height)
    {
        var target = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        RenderTexture.active = target;
        GL.Clear(false, true, ColorUtility.FromHex(EditorSettings.Instance().GetSetting<string>(SettingKey.Value51)));
        GL.Viewport(new Rect(0, 0, width, height));
        // With bottom set to height and top to 0, pixel row 0 sits at the top. The extra matrix
        // then scales x by width and y by height, and moves y by height.
        GL.LoadPixelMatrix(0, width, height, 0);
        var size = (width > height ? width : height);
        var matrix = Matrix4x4.identity;
        matrix.m00 = width;
        matrix.m03 = 0;
        matrix.m11 = height;
        matrix.m13 = height;
        GL.PushMatrix();
        GL.MultMatrix(matrix);
        // GL drawing needs an active material pass, which the cached default material supplies
        // here.
        MaterialCache.Instance().GetDefaultMaterial().SetPass(0);
        CommandRunner.Instance().DrawEdges((float)size, 1f, (RectSelection)null);
        CommandRunner.Instance().DrawVertices((float)size, 1f, (RectSelection)null);
        GL.PopMatrix();
        var texture = new Texture2D(width, height);
        // ReadPixels copies from the currently active render texture, so it must run before
        // RenderTexture.active is cleared and the temporary texture is released.
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply(false);
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(target);
        GL.sRGBWrite = false;
        var bytes = texture.EncodeToPNG();
        // The texture is destroyed once encoded, so an export leaves no texture object behind.
        UnityEngine.Object.DestroyImmediate(texture);
        SaveBytes(bytes, SettingKey.Value53, "Save UV to PNG", "uv", "png");
    }
    /// <summary>
    /// The settings key holds the last saved file path. When that file no longer exists, the dialog
    /// opens at Assets/ and the key is reset to it. A cancelled dialog returns an empty path, and
    /// nothing is written. After writing, the full path is stored for the next time. The file is
    /// imported only when it lies inside the project, because GetProjectRelativePath returns an
    /// empty string otherwise.
    /// </summary>
    public static void SaveBytes(byte[] data, SettingKey key, string title, string defaultName, string extension)
    {
        var directory = EditorSettings.Instance().GetSetting<string>(key);
        if (!File.Exists(directory))
        {
            directory = "Assets/";
            EditorSettings.Instance().SetSetting<string>(key, directory);
        }
        var path = EditorUtility.SaveFilePanel(title, directory, defaultName, extension);
        if (string.IsNullOrEmpty(path))
            return;
        File.WriteAllBytes(path, data);
        EditorSettings.Instance().SetSetting<string>(key, path);
        path = FileUtil.GetProjectRelativePath(path);
        if (string.IsNullOrEmpty(path))
            return;
        AssetDatabase.ImportAsset(path);
    }
    /// <summary>
    /// Asks for an asset path for each session in turn; skipEditing leaves out sessions that are
    /// still being edited. Cancelling any dialog, or picking a path outside the project, returns
    /// from the whole method, so later sessions are not exported.
    /// </summary>
    public static void ExportMeshAssets(bool skipEditing)
    {
        List<MeshEditSession> sessions = CommandRunner.Instance().Sessions;
        for (var i = 0; i < sessions.Count; i++)
        {
            var session = sessions[i];
            if (skipEditing && session.IsEditing)
                continue;
            var mesh = session.Mesh;
            var name = mesh.name;
            // The dialog opens next to the mesh's current asset. A mesh with no asset path, or one
            // stored outside Assets, falls back to Assets/.
            var directory = AssetDatabase.GetAssetPath(mesh);
            if (directory == null)
                directory = "";
            if (directory != "")
                directory = Path.GetDirectoryName(directory);
            if (!directory.StartsWith("Assets"))
                directory = "Assets/";
            var path = EditorUtility.SaveFilePanel("Save Mesh Asset", directory, name, "asset");
            if (string.IsNullOrEmpty(path))
                return;
            path = FileUtil.GetProjectRelativePath(path);
            if (string.IsNullOrEmpty(path))
                return;
            // A copy is saved, leaving the session's current mesh object as it is, under the
            // project-relative path computed above.
            var copy = UnityEngine.Object.Instantiate(mesh);
            AssetDatabase.CreateAsset(copy, path);
            AssetDatabase.SaveAssets();
            // With the setting on, the scene object is switched to the saved copy, and a
            // MeshFilter takes priority over a SkinnedMeshRenderer. The session then works on the
            // copy, and its vertex states are reset.
            if (session.Source != null && EditorSettings.Instance().GetSetting<bool>(SettingKey.Value105))
            {
                var filter = session.Source.GetComponent<MeshFilter>();
                var skinned = session.Source.GetComponent<SkinnedMeshRenderer>();
                if (filter != null)
                    filter.sharedMesh = copy;
                else if (skinned != null)
                    skinned.sharedMesh = copy;
                session.Mesh = copy;
                session.ResetVertexStates();
            }
        }
    }
}
}

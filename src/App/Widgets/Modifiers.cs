/*
 * Builds editing sessions for the selected sources, then links their vertices into shared UV
 * points, edges and triangles for one UV channel. MeshUvUnwrapper.Run wraps each source in a
 * MeshEditSession and fills it from the mesh arrays through init. It stores every Texture2D found
 * on the materials' texture properties in the settings and registers the sessions with
 * CommandRunner. It then hands the sessions to ChannelTriangleBuilder for the channel picked by
 * findChannel. ChannelTriangleBuilder depends on init having filled Vertices, Triangles and
 * VerticesByPosition, so it must run afterwards.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using App.Widgets;
using UvEditing;
using MeshEditor.Dialogs;
using Object = UnityEngine.Object;
using EditorSettings = Core.EditorSettings;

namespace App.Widgets {
  /// <summary>
  /// prepare.
  /// </summary>
  public class MeshUvUnwrapper : ProgressCommand {
    /// <summary>
    /// execute.
    /// </summary>
    public override IEnumerator<float> Run() {
      // Two progress steps: step 0 covers reading the meshes through init, and step 1 covers the
      // channel build done by ChannelTriangleBuilder.
      InitProgress(2);
      var uvGameObjects = SelectionTracker.Instance().GetSelectedSources();

      var createdObjects = new List<MeshEditSession>();
      var createdMaterials = new List<MaterialSlot>();

      var materialSwitch = true;
      var objectCount = uvGameObjects.Count;

      for (var objectIndex = 0; objectIndex < objectCount; ++objectIndex) {
        var uvObject = uvGameObjects[objectIndex];

        var uvGameObject = new MeshEditSession(uvObject);
        createdObjects.Add(uvGameObject);
        // materialSwitch stays true only while every source is editable; a single non-editable
        // source makes it false, which opens SaveAsMeshDialog after the loop.
        materialSwitch &= uvObject.IsEditable;

        var initEnumerator = init(uvGameObject);
        while (initEnumerator.MoveNext()) {
          // init yields a 0..1 fraction for one object, and adding objectIndex spreads the objects
          // evenly: with 4 objects, object 2 half done gives (2 + 0.5) / 4 = 0.625.
          SetStepProgress(0, (objectIndex + initEnumerator.Current) / objectCount);
          yield return GetAverageProgress();
        }

        var materials = uvObject.Materials;
        if (materials != null) {
          var materialCount = materials.Length;

          for (var materialIndex = 0; materialIndex < materialCount; ++materialIndex) {
            var material = materials[materialIndex];

            if (material == null) continue;

            var shader = material.shader;

            // Only texture-environment properties that currently hold a Texture2D produce a
            // MaterialSlot, so a texture used by two properties or two materials is added twice.
            for (var propertyIndex = 0; propertyIndex < ShaderUtil.GetPropertyCount(shader); ++propertyIndex) {
              if (ShaderUtil.GetPropertyType(shader, propertyIndex) != ShaderUtil.ShaderPropertyType.TexEnv) continue;

              var propertyName = ShaderUtil.GetPropertyName(shader, propertyIndex);
              var texture = materials[materialIndex].GetTexture(propertyName) as Texture2D;
              if (texture == null) continue;

              createdMaterials.Add(new MaterialSlot(texture.name, propertyName, texture, materials[materialIndex]));
            }
          }
        }
      }

      // Value15 receives the slot list, and Value16 is set to 1 when at least one slot exists,
      // otherwise 0.
      EditorSettings.Instance().SetSetting<List<MaterialSlot>>(SettingKey.Value15, createdMaterials);
      EditorSettings.Instance().SetSetting<int>(SettingKey.Value16, createdMaterials.Count > 0 ? 1 : 0);

      // Unless Value42 is set, Value41 gets the width/height ratio of the first slot's Thumbnail
      // (512x256 gives 2), or 1 when there are no slots.
      if (!EditorSettings.Instance().GetSetting<bool>(SettingKey.Value42)) EditorSettings.Instance().SetSetting<float>(SettingKey.Value41, createdMaterials.Count > 0 ? createdMaterials[0].Thumbnail.width / (float)createdMaterials[0].Thumbnail.height : 1f);

      CommandRunner.Instance().Sessions.AddRange(createdObjects);

      if (!materialSwitch) new SaveAsMeshDialog(true);

      // Yields the lowest channel of the first session that has any channel, or -1 when no session
      // has one.
      var channel = findChannel(createdObjects);
      if (channel != -1) {
        var weldUVs = new ChannelTriangleBuilder(createdObjects, channel);
        var enumerator = weldUVs.Run();
        while (enumerator.MoveNext()) {
          SetStepProgress(1, enumerator.Current);
          yield return GetAverageProgress();
        }
      }
      else {
        // Without any UV channel the topology build is skipped and only the result Value0 is set.
        SetResult(EventPhase.Value0);
      }
    }

    /// <summary>
    /// 工程を取り消す。
    /// </summary>
    public override void Execute() {
    }

    /// <summary>
    /// 始動条件。
    /// </summary>
    public override SelectionFlags GetKind() {
      return SelectionFlags.Value1 | SelectionFlags.Value4;
    }

    /// <summary>
    /// 共通のUVのチャンネルを検索
    /// </summary>
    int findChannel(List<MeshEditSession> uvGameObjects) {
      // Sessions are checked in list order and channels 0 to 3 within each; the first hit returns,
      // so later sessions are never checked for that channel.
      foreach (var uvGameObject in uvGameObjects) {
        for (var i = 0; i < 4; ++i) {
          if (uvGameObject.HasUvChannel(i)) {
            return i;
          }
        }
      }
      return -1;
    }

    /// <summary>
    /// initialize. return 0.5's progress.
    /// </summary>
    IEnumerator<float> init(MeshEditSession uvGameObject) {
      // Copies the mesh's per-vertex arrays into Vertex2 objects and then builds Triangle objects
      // from every submesh. It yields 0 to 0.5 over the vertices and 0.5 to 1 over each submesh's
      // triangles.
      var mesh = uvGameObject.Mesh;
      var vertexIndexToAHalfEdge = uvGameObject.VerticesByPosition;

      var vertices = mesh.vertices;
      var normals = mesh.normals;
      var colors = mesh.colors32;
      var tangents = mesh.tangents;
      var boneWeights = mesh.boneWeights;
      var uv1 = mesh.uv;
      var uv2 = mesh.uv2;
      var uv3 = mesh.uv3;
      var uv4 = mesh.uv4;

      // These presence flags decide which attributes the loop below copies, so an empty array is
      // skipped instead of being indexed past its end.
      uvGameObject.HasNormals = normals.Length > 0;
      uvGameObject.HasColors = colors.Length > 0;
      uvGameObject.HasTangents = tangents.Length > 0;
      uvGameObject.HasBones = boneWeights.Length > 0;
      uvGameObject.HasUv0 = uv1 != null && uv1.Length > 0;
      uvGameObject.HasUv1 = uv2 != null && uv2.Length > 0;
      uvGameObject.HasUv2 = uv3 != null && uv3.Length > 0;
      uvGameObject.HasUv3 = uv4 != null && uv4.Length > 0;

      for (var vertexIndex = 0; vertexIndex < vertices.Length; ++vertexIndex) {
        var vertex = new Vertex2(uvGameObject, vertices[vertexIndex]);
        uvGameObject.Vertices.Add(vertex);

        if (uvGameObject.HasNormals) vertex.Normal = normals[vertexIndex];
        if (uvGameObject.HasColors) vertex.Color = colors[vertexIndex];
        if (uvGameObject.HasTangents) vertex.Tangent = tangents[vertexIndex];
        if (uvGameObject.HasBones) vertex.BoneWeight = boneWeights[vertexIndex];
        if (uvGameObject.HasUv0) vertex.UV0 = uv1[vertexIndex];
        if (uvGameObject.HasUv1) vertex.UV1 = uv2[vertexIndex];
        if (uvGameObject.HasUv2) vertex.UV2 = uv3[vertexIndex];
        if (uvGameObject.HasUv3) vertex.UV3 = uv4[vertexIndex];

        // Vertices with an equal Vector3 position are grouped under one key;
        // ChannelTriangleBuilder searches these groups to merge split vertices whose UVs match.
        if (!vertexIndexToAHalfEdge.ContainsKey(vertex.Position)) vertexIndexToAHalfEdge.Add(vertex.Position, new List<Vertex2>());
        vertexIndexToAHalfEdge[vertex.Position].Add(vertex);

        // With 200 vertices, index 99 yields 0.5 * 100 / 200 = 0.25.
        yield return 0.5f * (vertexIndex + 1) / vertices.Length;
      }

      // Submeshes are walked from last to first, so Triangles lists the last submesh first; each
      // triangle keeps its submesh index.
      for (var subMeshIndex = mesh.subMeshCount - 1; subMeshIndex >= 0; --subMeshIndex) {
        var triangles = mesh.GetTriangles(subMeshIndex);
        var triangleCount = triangles.Length / 3;

        for (var triangleIndex = 0; triangleIndex < triangleCount; ++triangleIndex) {
          // Mesh indices address Vertices directly, which matches the mesh only while the
          // session's Vertices list started empty, because the loop above appends in mesh order.
          var vertex0 = uvGameObject.Vertices[triangles[triangleIndex * 3]];
          var vertex1 = uvGameObject.Vertices[triangles[triangleIndex * 3 + 1]];
          var vertex2 = uvGameObject.Vertices[triangles[triangleIndex * 3 + 2]];

          var triangle = new Triangle(subMeshIndex, vertex0, vertex1, vertex2);
          uvGameObject.Triangles.Add(triangle);
          vertex0.Triangles.Add(triangle);
          vertex1.Triangles.Add(triangle);
          vertex2.Triangles.Add(triangle);

          yield return 0.5f + 0.5f * (triangleIndex + 1) / triangleCount;
        }
      }
    }
  }

  /// <summary>
  /// combine UVs with the shared edge.
  /// </summary>
  public class ChannelTriangleBuilder : ProgressCommand {
    /// <summary>
    /// The sessions to rebuild and the UV channel (0 to 3) whose coordinates decide which vertices
    /// merge.
    /// </summary>
    List<MeshEditSession> uvGameObjects;
    int channel;

    /// <summary>
    /// constructor.
    /// </summary>
    public ChannelTriangleBuilder(List<MeshEditSession> uvGameObjects, int channel) {
      this.uvGameObjects = uvGameObjects;
      this.channel = channel;
    }

    /// <summary>
    /// execute.
    /// </summary>
    public override IEnumerator<float> Run() {
      // The chosen channel becomes the current one globally and is also stored under Value14
      // before anything is rebuilt.
      CommandRunner.CurrentUvChannel = channel;
      EditorSettings.Instance().SetSetting<int>(SettingKey.Value14, channel);

      InitProgress(2);
      var objectCount = uvGameObjects.Count;

      for (var objectIndex = 0; objectIndex < objectCount; ++objectIndex) {
        var uvGameObject = uvGameObjects[objectIndex];
        var vertices = uvGameObject.Vertices;
        var uvVertices = uvGameObject.Edges;
        var uvEdges = uvGameObject.Points;
        var uvTriangles = uvGameObject.Triangles;
        var vertexIndexToAHalfEdge = uvGameObject.VerticesByPosition;

        // The Edges list (filled with ControlPoints here) and the Points list (filled with Edges)
        // are cleared, so a rebuild replaces the old topology instead of adding to it.
        uvVertices.Clear();
        uvEdges.Clear();

        var vertexCount = vertices.Count;
        // Every Point must be reset first because the merge loop treats a non-null Point as
        // already processed; otherwise points left from an earlier channel would be reused.
        for (var vertexIndex = vertexCount - 1; vertexIndex >= 0; --vertexIndex) vertices[vertexIndex].Point = null;

        for (var vertexIndex = vertexCount - 1; vertexIndex >= 0; --vertexIndex) {
          // Indices run downward, so progress still rises: with one object of 100 vertices, index
          // 99 gives 0.01 and index 0 gives 1.
          SetStepProgress(0, (objectIndex + 1 - (float)vertexIndex / vertexCount) / objectCount);
          yield return GetAverageProgress();

          var vertex = vertices[vertexIndex];
          var found = false;
          var foundHalfEdges = vertexIndexToAHalfEdge[vertex.Position];

          // A vertex joins the point of an already processed vertex at the same position only when
          // their UVs on this channel compare equal; a seam (same position, different UV)
          // therefore gets separate points.
          for (var foundIndex = foundHalfEdges.Count - 1; foundIndex >= 0; --foundIndex) {
            var foundHalfEdge = foundHalfEdges[foundIndex];
            if (foundHalfEdge.Point == null) continue;
            if (foundHalfEdge.GetUV(channel) != vertex.GetUV(channel)) continue;

            vertex.Point = foundHalfEdge.Point;
            found = true;
            break;
          }

          if (found) continue;

          // Reached when no match exists, so each distinct position and UV pair gets exactly one
          // ControlPoint.
          var newUvVertex = new ControlPoint(ref foundHalfEdges, vertex.GetUV(channel));
          uvVertices.Add(newUvVertex);
          vertex.Point = newUvVertex;

          // Points of sessions that are not being edited are flagged Value16; their triangles and
          // edges get the same flag further down.
          if (!uvGameObject.IsEditing) newUvVertex.Flags = LayoutOptions.Value16;
        }

        var uvTriangleCount = uvTriangles.Count;
        // This pass relies on the first pass having given every vertex a Point.
        for (var uvTriangleIndex = uvTriangleCount - 1; uvTriangleIndex >= 0; --uvTriangleIndex) {
          SetStepProgress(1, (objectIndex + 1 - (float)uvTriangleIndex / uvTriangleCount) / objectCount);
          yield return GetAverageProgress();

          var uvTriangle = uvTriangles[uvTriangleIndex];
          var uvVertexA = uvTriangle.Vertex0.Point;
          var uvVertexB = uvTriangle.Vertex1.Point;
          var uvVertexC = uvTriangle.Vertex2.Point;

          Edge newEdgeAB;
          Edge newEdgeBC;
          Edge newEdgeCA;

          // createLine reuses an existing edge between the two points in either direction, so a
          // side shared by two triangles becomes one Edge whose Triangles lists both of them.
          createLine(uvEdges, uvVertexA, uvVertexB, out newEdgeAB);
          createLine(uvEdges, uvVertexB, uvVertexC, out newEdgeBC);
          createLine(uvEdges, uvVertexC, uvVertexA, out newEdgeCA);

          uvTriangle.SetTopology(uvVertexA, uvVertexB, uvVertexC, newEdgeAB, newEdgeBC, newEdgeCA);

          newEdgeAB.Triangles.Add(uvTriangle);
          newEdgeBC.Triangles.Add(uvTriangle);
          newEdgeCA.Triangles.Add(uvTriangle);

          uvVertexA.Neighbours.Add(uvTriangle);
          uvVertexB.Neighbours.Add(uvTriangle);
          uvVertexC.Neighbours.Add(uvTriangle);

          if (!uvGameObject.IsEditing) {
            uvTriangle.Flags = LayoutOptions.Value16;
            newEdgeAB.Flags = LayoutOptions.Value16;
            newEdgeBC.Flags = LayoutOptions.Value16;
            newEdgeCA.Flags = LayoutOptions.Value16;
          }
        }
      }
    }

    /// <summary>
    /// 工程を取り消す。
    /// </summary>
    public override void Execute() {
    }

    /// <summary>
    /// 始動条件。
    /// </summary>
    public override SelectionFlags GetKind() {
      return SelectionFlags.Value1 | SelectionFlags.Value4;
    }

    /// <summary>
    /// create line.
    /// </summary>
    bool createLine(List<Edge> uvLines, ControlPoint point1, ControlPoint point2, out Edge newLine) {
      // Searching only point1.Edges is enough because every new edge is added to the Edges lists
      // of both endpoints; it returns true only when it creates an edge.
      var edges = point1.Edges;
      for (var edgeIndex = edges.Count - 1; edgeIndex >= 0; --edgeIndex) {
        var edge = edges[edgeIndex];
        if ((edge.Start == point1 && edge.End == point2) || (edge.Start == point2 && edge.End == point1)) {
          newLine = edge;
          return false;
        }
      }

      newLine = new Edge(point1, point2);
      uvLines.Add(newLine);
      point1.Edges.Add(newLine);
      point2.Edges.Add(newLine);
      return true;
    }

  }
}

/*
 * Keeps one lazily created set of five hidden materials, each built from a shader found by name.
 * Callers reach it through Instance, read materials through the getters, and push color, alpha and
 * tiling values into the scene and texture materials. ReleaseMaterials destroys the set, and the
 * next Instance call builds a new one.
 */
using System; using System.Reflection; using UnityEngine;
using System.Collections; using System.Collections.Generic;
namespace Core { public class MaterialCache {
        private static MaterialCache instance;
        private Material defaultSceneMaterial;
        private Material defaultOpaqueMaterial;
        private Material defaultMaterial;
        private Material textureMaterial;
        private Material sceneVertexMaterial;
        public static MaterialCache Instance() {
            if (instance == null) instance = new MaterialCache();
            // Only defaultSceneMaterial is checked. Unity compares a destroyed object as equal to
            // null, so after ReleaseMaterials this line rebuilds all five materials.
            if (instance.defaultSceneMaterial == null) instance.CreateMaterials();
            return instance;
        }

        /// <summary>
        /// HideAndDontSave keeps each material out of the hierarchy, out of saved scenes and out of
        /// unloading, so it lives until ReleaseMaterials destroys it.
        /// </summary>
        public void CreateMaterials() { defaultMaterial = new Material(Shader.Find("Hidden/WeldaTix/PELTETRADefault"));
            defaultMaterial.hideFlags = HideFlags.HideAndDontSave;
            defaultOpaqueMaterial = new Material(Shader.Find("Hidden/WeldaTix/PELTETRADefaultOpaque"));
            defaultOpaqueMaterial.hideFlags = HideFlags.HideAndDontSave;
            defaultSceneMaterial = new Material(Shader.Find("Hidden/WeldaTix/PELTETRADefaultScene"));
            defaultSceneMaterial.hideFlags = HideFlags.HideAndDontSave;
            sceneVertexMaterial = new Material(Shader.Find("Hidden/WeldaTix/PELTETRASceneVertex"));
            sceneVertexMaterial.hideFlags = HideFlags.HideAndDontSave;
            textureMaterial = new Material(Shader.Find("Hidden/WeldaTix/PELTETRATexture"));
            textureMaterial.hideFlags = HideFlags.HideAndDontSave;
        }
        /// <summary>
        /// After this, the fields still hold destroyed materials, so a getter called on the held
        /// instance returns one until Instance runs again.
        /// </summary>
        public void ReleaseMaterials() {
            UnityEngine.Object.DestroyImmediate(defaultMaterial);
            UnityEngine.Object.DestroyImmediate(defaultOpaqueMaterial);
            UnityEngine.Object.DestroyImmediate(defaultSceneMaterial);
            UnityEngine.Object.DestroyImmediate(textureMaterial);
            UnityEngine.Object.DestroyImmediate(sceneVertexMaterial);
        }
        public Material GetDefaultMaterial() {
            return defaultMaterial; }
        public Material GetDefaultOpaqueMaterial() {
            return defaultOpaqueMaterial;
        }
        public Material GetTextureMaterial() {
            return textureMaterial;
        }
        public Material GetDefaultSceneMaterial() {
            return defaultSceneMaterial;
        }
        public Material GetSceneVertexMaterial() {
            return sceneVertexMaterial;
        }
        public void SetSceneColor(Color color) {
            defaultSceneMaterial.SetColor("_Color", color); }
///<summary>
/// Sets the texture material look with the given parameters.
/// Changes the texture tiling parameters of the material.
///</summary>
        public void SetTextureParameters(float alpha, float scaleX, float scaleY, float offsetX, float offsetY) {
            textureMaterial.SetFloat("_Alpha", alpha);
            // The tiling goes into one vector with scale in x and y and offset in z and w. For
            // example, scale 2,1 with offset 0.5,0 gives (2, 1, 0.5, 0).
            textureMaterial.SetVector("_MainTexST", new Vector4(scaleX, scaleY, offsetX, offsetY));
        }
} }

// Stand-in for glTFast's GltfImport: reads glTF (.glb or .gltf) bytes or a URL with SharpGLTF and
// instantiates the main scene as GameObjects with meshes and materials, in the engine's left-handed axes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using Gltf = SharpGLTF.Schema2;

namespace GLTFast
{
    /// <summary>
    /// Load reads a URL's bytes and Parse turns them into model on a worker thread;
    /// InstantiateMainSceneAsync then walks the default scene depth first, making a GameObject per
    /// node and awaiting the defer agent before each one. Meshes and materials are cached by
    /// logical index, so nodes that share them reuse one build.
    /// </summary>
    public class GltfImport
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly IDeferAgent deferAgent;
        private readonly Dictionary<int, (Mesh mesh, Material[] materials)> meshes = new Dictionary<int, (Mesh, Material[])>();
        private readonly Dictionary<int, Material> materials = new Dictionary<int, Material>();
        private Gltf.ModelRoot model;

        public GltfImport(IDeferAgent deferAgent = null)
        {
            this.deferAgent = deferAgent;
        }

        /// <summary>Parses .glb bytes; false (with an error logged) when they are no valid glTF.</summary>
        public Task<bool> LoadGltfBinary(byte[] bytes) => Parse(bytes, null);

        /// <summary>Reads an http(s) or file URL, with the .gltf's external files beside it.</summary>
        internal async Task<bool> Load(string url)
        {
            Uri uri;
            byte[] bytes;
            try
            {
                uri = new Uri(url);
                bytes = await Read(uri);
            }
            catch (Exception exception)
            {
                Debug.LogError("glTF download failed: " + url + ": " + exception.Message);
                return false;
            }
            return await Parse(bytes, uri);
        }

        private static Task<byte[]> Read(Uri uri) => uri.IsFile ? File.ReadAllBytesAsync(uri.LocalPath) : http.GetByteArrayAsync(uri);

        private async Task<bool> Parse(byte[] bytes, Uri baseUri)
        {
            try
            {
                model = await Task.Run(() =>
                {
                    Gltf.ReadContext context = Gltf.ReadContext.Create(name => baseUri == null
                        ? throw new FileNotFoundException("A glTF binary has no place for external files.", name)
                        : new ArraySegment<byte>(Read(new Uri(baseUri, name)).GetAwaiter().GetResult()));
                    context.Validation = SharpGLTF.Validation.ValidationMode.TryFix;
                    return context.ReadSchema2(new MemoryStream(bytes));
                });
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError("glTF import failed: " + exception.Message);
                return false;
            }
        }

        /// <summary>Builds the default scene's nodes under parent; false when nothing is loaded or parent goes away.</summary>
        public async Task<bool> InstantiateMainSceneAsync(Transform parent)
        {
            Gltf.Scene scene = model?.DefaultScene ?? model?.LogicalScenes.FirstOrDefault();
            if (scene == null) return false;
            try
            {
                foreach (Gltf.Node node in scene.VisualChildren)
                {
                    if (!await Instantiate(node, parent)) return false;
                }
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError("glTF instantiation failed: " + exception.Message);
                return false;
            }
        }

        private async Task<bool> Instantiate(Gltf.Node node, Transform parent)
        {
            if (deferAgent != null) await deferAgent.BreakPoint();
            if (parent == null) return false;
            var gameObject = new GameObject(string.IsNullOrEmpty(node.Name) ? "Node-" + node.LogicalIndex : node.Name);
            gameObject.transform.SetParent(parent, false);
            // glTF is right-handed: mirror X, as the engine is left-handed.
            SharpGLTF.Transforms.AffineTransform local = node.LocalTransform.GetDecomposed();
            gameObject.transform.localPosition = new Vector3(-local.Translation.X, local.Translation.Y, local.Translation.Z);
            gameObject.transform.localRotation = new Quaternion(local.Rotation.X, -local.Rotation.Y, -local.Rotation.Z, local.Rotation.W);
            gameObject.transform.localScale = new Vector3(local.Scale.X, local.Scale.Y, local.Scale.Z);
            if (node.Mesh != null)
            {
                if (!meshes.TryGetValue(node.Mesh.LogicalIndex, out (Mesh mesh, Material[] materials) built)) meshes[node.Mesh.LogicalIndex] = built = BuildMesh(node.Mesh);
                gameObject.AddComponent<MeshFilter>().sharedMesh = built.mesh;
                gameObject.AddComponent<MeshRenderer>().sharedMaterials = built.materials;
            }
            foreach (Gltf.Node child in node.VisualChildren)
            {
                if (!await Instantiate(child, gameObject.transform)) return false;
            }
            return true;
        }

        /// <summary>One mesh of the triangle primitives, X mirrored and winding flipped; a material per primitive.</summary>
        private (Mesh, Material[]) BuildMesh(Gltf.Mesh source)
        {
            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var triangles = new List<int>();
            var used = new List<Material>();
            bool allNormals = true;
            foreach (Gltf.MeshPrimitive primitive in source.Primitives)
            {
                Gltf.Accessor positions = primitive.GetVertexAccessor("POSITION");
                bool triangleKind = primitive.DrawPrimitiveType == Gltf.PrimitiveType.TRIANGLES || primitive.DrawPrimitiveType == Gltf.PrimitiveType.TRIANGLE_STRIP || primitive.DrawPrimitiveType == Gltf.PrimitiveType.TRIANGLE_FAN;
                if (positions == null || !triangleKind) continue;
                int start = vertices.Count;
                // Only positions and normals are read, so the mesh gets no texture coordinates,
                // unlike glTFast, which also imports UVs and textures.
                vertices.AddRange(positions.AsVector3Array().Select(p => new Vector3(-p.X, p.Y, p.Z)));
                Gltf.Accessor primitiveNormals = primitive.GetVertexAccessor("NORMAL");
                if (primitiveNormals == null) allNormals = false;
                else normals.AddRange(primitiveNormals.AsVector3Array().Select(n => new Vector3(-n.X, n.Y, n.Z)));
                foreach ((int a, int b, int c) in primitive.GetTriangleIndices()) triangles.AddRange(new[] { start + a, start + c, start + b });
                used.Add(UseMaterial(primitive.Material));
            }
            var mesh = new Mesh { name = source.Name ?? "" };
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            if (allNormals) mesh.normals = normals.ToArray();
            else mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return (mesh, used.ToArray());
        }

        private Material UseMaterial(Gltf.Material source)
        {
            int key = source?.LogicalIndex ?? -1;
            if (materials.TryGetValue(key, out Material material)) return material;
            material = new Material(Shader.Find("Standard")) { name = source == null ? "Default" : string.IsNullOrEmpty(source.Name) ? "Material-" + key : source.Name };
            // Only the base color factor reaches the material, on the Standard shader; glTFast
            // uses its own shaders and also maps textures.
            Gltf.MaterialChannel? baseColor = source?.FindChannel("BaseColor");
            if (baseColor != null) material.color = new Color(baseColor.Value.Color.X, baseColor.Value.Color.Y, baseColor.Value.Color.Z, baseColor.Value.Color.W);
            return materials[key] = material;
        }
    }
}

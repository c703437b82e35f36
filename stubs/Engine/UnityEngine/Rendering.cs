// Stand-in for UnityEngine's mesh, renderer and material types: nothing is drawn; meshes keep their vertices and bounds, renderers give world bounds and per-renderer material instances, materials keep name, shader and colour.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector3[] normalArray = new Vector3[0];
        private int[] triangleArray = new int[0];

        public Bounds bounds { get; set; }

        /// <summary>Assigning the vertices recalculates the bounds, as the engine does.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set
            {
                vertexArray = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get => (Vector3[])normalArray.Clone();
            set => normalArray = (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])triangleArray.Clone();
            // Indices are stored without any check against the vertex count or for a multiple of
            // three. Unity instead rejects such triangle arrays with an error. Here an index past
            // the last vertex fails only later, in RecalculateNormals, and any trailing indices
            // beyond the last full triangle are skipped there.
            set => triangleArray = (int[])value.Clone();
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var result = new Bounds(vertexArray[0], Vector3.zero);
            foreach (Vector3 vertex in vertexArray) result.Encapsulate(vertex);
            bounds = result;
        }

        /// <summary>Each vertex gets the normalized sum of the (area-weighted) normals of the triangles using it.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }
            normalArray = sums.Select(n => n.normalized).ToArray();
        }

        /// <summary>The world axis-aligned box around the eight corners of a local box moved by the matrix.</summary>
        internal static Bounds WorldBounds(Bounds local, Matrix4x4 localToWorld)
        {
            var result = new Bounds(localToWorld.MultiplyPoint3x4(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                result.Encapsulate(localToWorld.MultiplyPoint3x4(corner));
            }
            return result;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh assignedMesh;

        public Mesh sharedMesh
        {
            get => assignedMesh;
            set => assignedMesh = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material[] assignedMaterials;

        internal virtual Mesh BoundsMesh => null;

        /// <summary>The world box around the mesh bounds moved by the transform; a zero box at the position without a mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : Mesh.WorldBounds(mesh.bounds, transform.localToWorldMatrix);
            }
        }

        public Material sharedMaterial
        {
            get => assignedMaterials.Length > 0 ? assignedMaterials[0] : null;
            set
            {
                if (assignedMaterials.Length == 0) assignedMaterials = new Material[1];
                assignedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])assignedMaterials.Clone();
            set => assignedMaterials = (Material[])value.Clone();
        }

        /// <summary>The renderer's own instance of its first material, made on first access.</summary>
        public Material material
        {
            get => Instance(0);
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get => Enumerable.Range(0, assignedMaterials.Length).Select(Instance).ToArray();
            set => sharedMaterials = value;
        }

        private Material Instance(int index)
        {
            if (index >= assignedMaterials.Length || assignedMaterials[index] == null) return null;
            Material current = assignedMaterials[index];
            if (!ReferenceEquals(current.instanceOwner, this))
            {
                current = new Material(current) { name = current.name + " (Instance)", instanceOwner = this };
                assignedMaterials[index] = current;
            }
            return current;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh assignedMesh;

        public Mesh sharedMesh
        {
            get => assignedMesh;
            set => assignedMesh = value;
        }

        internal override Mesh BoundsMesh => assignedMesh;
    }

    public class Material : Object
    {
        internal Renderer instanceOwner;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class Shader : Object
    {
        private Shader()
        {
        }

        /// <summary>A shader of that name (every name is found: nothing is compiled).</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is dropped and only the texture and rect are kept. Unity's sprite instead
        /// keeps the pivot and reports it through its pivot property.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };

        /// <summary>
        /// pixelsPerUnit is ignored here. In Unity it sets the sprite's pixelsPerUnit and so its
        /// size in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }
}

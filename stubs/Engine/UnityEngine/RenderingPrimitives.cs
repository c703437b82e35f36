// Stand-in for GameObject.CreatePrimitive: a new object with a unit mesh (cube 1, sphere diameter 1, cylinder and capsule 1 wide and 2 high, plane 10x10, quad 1x1), a MeshRenderer with the default material and the primitive's collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }

    public sealed partial class GameObject
    {
        private static Material defaultMaterial;

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var primitive = new GameObject(type.ToString());
            primitive.AddComponent<MeshFilter>().sharedMesh = PrimitiveMeshes.Build(type);
            defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };
            primitive.AddComponent<MeshRenderer>().sharedMaterial = defaultMaterial;
            switch (type)
            {
                case PrimitiveType.Cube:
                    BoxCollider box = primitive.AddComponent<BoxCollider>();
                    box.center = Vector3.zero;
                    box.size = Vector3.one;
                    break;
                case PrimitiveType.Sphere:
                    SphereCollider sphere = primitive.AddComponent<SphereCollider>();
                    sphere.center = Vector3.zero;
                    sphere.radius = 0.5f;
                    break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder:
                    CapsuleCollider capsule = primitive.AddComponent<CapsuleCollider>();
                    capsule.center = Vector3.zero;
                    capsule.radius = 0.5f;
                    capsule.height = 2f;
                    break;
                default:
                    primitive.AddComponent<MeshCollider>().sharedMesh = primitive.GetComponent<MeshFilter>().sharedMesh;
                    break;
            }
            return primitive;
        }
    }

    internal static class PrimitiveMeshes
    {
        private const int Segments = 24;

        internal static Mesh Build(PrimitiveType type)
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            switch (type)
            {
                case PrimitiveType.Cube:
                    foreach (Vector3 normal in new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
                    {
                        Face(vertices, triangles, normal * 0.5f, normal, Vector3.up, 1f, 1f);
                    }
                    Face(vertices, triangles, Vector3.up * 0.5f, Vector3.up, Vector3.forward, 1f, 1f);
                    Face(vertices, triangles, Vector3.down * 0.5f, Vector3.down, Vector3.back, 1f, 1f);
                    break;
                case PrimitiveType.Plane:
                    // The plane is a single quad of four vertices and two triangles. Unity's plane
                    // of the same 10 by 10 size is divided into a 10 by 10 grid of cells.
                    Face(vertices, triangles, Vector3.zero, Vector3.up, Vector3.forward, 10f, 10f);
                    break;
                case PrimitiveType.Quad:
                    Face(vertices, triangles, Vector3.zero, Vector3.back, Vector3.up, 1f, 1f);
                    break;
                case PrimitiveType.Sphere:
                    Revolve(vertices, triangles, Arc(0f, 0f, 180f));
                    break;
                case PrimitiveType.Capsule:
                    var profile = Arc(-0.5f, 0f, 90f);
                    profile.AddRange(Arc(0.5f, 90f, 180f));
                    Revolve(vertices, triangles, profile);
                    break;
                default:
                    // Repeated rim points give the caps and the side their own vertices.
                    Revolve(vertices, triangles, new List<(float radius, float y)> { (0f, -1f), (0.5f, -1f), (0.5f, -1f), (0.5f, 1f), (0.5f, 1f), (0f, 1f) });
                    break;
            }
            var mesh = new Mesh { name = type.ToString(), vertices = vertices.ToArray(), triangles = triangles.ToArray() };
            mesh.RecalculateNormals();
            return mesh;
        }

        /// <summary>A rectangle facing along normal, wound clockwise as seen from that side.</summary>
        private static void Face(List<Vector3> vertices, List<int> triangles, Vector3 center, Vector3 normal, Vector3 up, float width, float height)
        {
            Vector3 right = Vector3.Cross(up, -normal) * (width * 0.5f);
            up *= height * 0.5f;
            int first = vertices.Count;
            vertices.AddRange(new[] { center - right - up, center - right + up, center + right + up, center + right - up });
            triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
        }

        /// <summary>Profile points (radius, y) of an arc of radius 0.5 around centerY, in 15 degree steps (0 is the bottom).</summary>
        private static List<(float radius, float y)> Arc(float centerY, float fromDegrees, float toDegrees)
        {
            var points = new List<(float radius, float y)>();
            int steps = (int)((toDegrees - fromDegrees) / 15f);
            for (int i = 0; i <= steps; i++)
            {
                float angle = (fromDegrees + (toDegrees - fromDegrees) * i / steps) * Mathf.Deg2Rad;
                points.Add((0.5f * MathF.Sin(angle), centerY - 0.5f * MathF.Cos(angle)));
            }
            return points;
        }

        /// <summary>Turns the profile, bottom to top, around the Y axis.</summary>
        private static void Revolve(List<Vector3> vertices, List<int> triangles, List<(float radius, float y)> profile)
        {
            int first = vertices.Count;
            foreach ((float radius, float y) in profile)
            {
                for (int j = 0; j < Segments; j++)
                {
                    float angle = 2f * MathF.PI * j / Segments;
                    vertices.Add(new Vector3(radius * MathF.Cos(angle), y, radius * MathF.Sin(angle)));
                }
            }
            for (int i = 0; i + 1 < profile.Count; i++)
            {
                for (int j = 0; j < Segments; j++)
                {
                    int a = first + i * Segments + j, b = first + i * Segments + (j + 1) % Segments, c = a + Segments, d = b + Segments;
                    triangles.AddRange(new[] { a, c, d, a, d, b });
                }
            }
        }
    }
}

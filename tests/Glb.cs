using System;
using System.Linq;
using System.Runtime.InteropServices;
using SharpGLTF.Memory;
using Gltf = SharpGLTF.Schema2;

namespace Tests
{
    /// <summary>
    /// .glb files for the model loading and upload tests, written with SharpGLTF.
    /// </summary>
    internal static class Glb
    {
        /// <summary>One node whose mesh is the triangle list of positions (x, y, z each); the
        /// length of the node's name pads the file to a wanted size.</summary>
        public static byte[] Of(float[] positions, int nameLength = 4)
        {
            int count = positions.Length / 3;
            uint[] indices = Enumerable.Range(0, count).Select(i => (uint)i).ToArray();
            Gltf.ModelRoot model = Gltf.ModelRoot.CreateModel();
            Gltf.Accessor position = model.CreateAccessor();
            position.SetData(model.UseBufferView(MemoryMarshal.AsBytes(positions.AsSpan()).ToArray(), 0, null, 0, Gltf.BufferMode.ARRAY_BUFFER), 0, count, AttributeFormat.Float3);
            Gltf.Accessor index = model.CreateAccessor();
            index.SetData(model.UseBufferView(MemoryMarshal.AsBytes(indices.AsSpan()).ToArray(), 0, null, 0, Gltf.BufferMode.ELEMENT_ARRAY_BUFFER), 0, count, new AttributeFormat(Gltf.IndexEncodingType.UNSIGNED_INT));
            Gltf.MeshPrimitive primitive = model.CreateMesh("Model").CreatePrimitive();
            primitive.SetVertexAccessor("POSITION", position);
            primitive.SetIndexAccessor(index);
            model.UseScene("Main").CreateNode(new string('n', nameLength)).Mesh = model.LogicalMeshes[0];
            return model.WriteGLB().ToArray();
        }
    }
}

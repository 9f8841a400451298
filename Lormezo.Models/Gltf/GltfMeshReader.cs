/*
 * Converts glTF meshes into engine mesh records, with one record per mesh and one per primitive
 * inside it. ReadMeshes walks every primitive through ReadPrimitive, which validates mode,
 * material and attributes. It then fetches vertex, skin and index arrays through caches in a
 * SharedArrays instance that lives for the whole call, so primitives naming the same accessors get
 * the same array instance. Per-primitive checks, such as skin length against vertex count and
 * highest index against vertex count, run after the cache lookup because a cached array can be
 * paired with different vertices. Each array built here has its size passed to accessors.Charge
 * before it is allocated.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;

using Lormezo.Gpu;

namespace Lormezo.Models.Gltf;

/// <summary>The meshes of the file, one <see cref="MeshData"/> per mesh.</summary>
internal static class GltfMeshReader
{
    /// <summary>The number of <see cref="GltfPrimitiveDto.Mode"/> meaning triangles.</summary>
    private const int TrianglesMode = 4;

    /// <summary>The arrays that primitives share.</summary>
    private sealed class SharedArrays
    {
        /// <summary>The vertices, by (position accessor, normal accessor, texture coordinate accessor).</summary>
        public Dictionary<(int, int, int?), PositionTextureNormalVertex[]> Vertices { get; } = [];
        /// <summary>The bone indices and vertex weights, by (joints accessor, weights accessor), with the highest bone index used.</summary>
        public Dictionary<(int, int), (SkinVertex[], int)> Skins { get; } = [];
        /// <summary>The indices and the biggest vertex index used, by index accessor.</summary>
        public Dictionary<int, (IndexArrays, uint)> Indices { get; } = [];
        /// <summary>The indices of sequential vertices, by count of indices.</summary>
        public Dictionary<int, IndexArrays> SequentialIndices { get; } = [];
    }

    /// <summary>
    /// Every construction in this class sets exactly one of the two arrays and leaves the other
    /// null, and both are passed on to PrimitiveData as they are.
    /// </summary>
    private readonly record struct IndexArrays(ushort[]? Indices16, uint[]? Indices32);

    // --- Meshes -----------------------------------------------------------

    /// <summary>Reads the meshes.</summary>
    public static ImmutableArray<MeshData> ReadMeshes(GltfRootDto root, AccessorReader accessors)
    {
        GltfMeshDto[] meshes = root.Meshes ?? [];
        int materialCount = root.Materials?.Length ?? 0;
        // The caches span all meshes and are not reset per mesh.
        var shared = new SharedArrays();

        ImmutableArray<MeshData>.Builder builder = ImmutableArray.CreateBuilder<MeshData>(meshes.Length);
        for (int meshIndex = 0; meshIndex < meshes.Length; meshIndex++)
        {
            GltfPrimitiveDto[] primitiveDtos = meshes[meshIndex].Primitives ?? [];
            // An absent primitives array is treated like an empty one, so both are errors.
            if (primitiveDtos.Length == 0)
            {
                throw new InvalidDataException($"meshes[{meshIndex}]: primitives is empty.");
            }
            ImmutableArray<PrimitiveData>.Builder primitives = ImmutableArray.CreateBuilder<PrimitiveData>(primitiveDtos.Length);
            for (int primitiveIndex = 0; primitiveIndex < primitiveDtos.Length; primitiveIndex++)
            {
                string name = $"meshes[{meshIndex}].primitives[{primitiveIndex}]";
                // The name, e.g. "meshes[1].primitives[0]", prefixes every error raised for the
                // primitive.
                primitives.Add(ReadPrimitive(primitiveDtos[primitiveIndex], name, materialCount, accessors, shared));
            }
            builder.Add(new MeshData(meshes[meshIndex].Name ?? "", primitives.MoveToImmutable()));
        }
        return builder.MoveToImmutable();
    }

    private static PrimitiveData ReadPrimitive(GltfPrimitiveDto primitive, string name, int materialCount, AccessorReader accessors, SharedArrays shared)
    {
        // A missing mode means triangles.
        int mode = primitive.Mode ?? TrianglesMode;
        if (mode != TrianglesMode)
        {
            throw new NotSupportedException($"{name}: primitive mode {mode} is not supported; only triangles (4) are.");
        }
        if (primitive.Targets is { Length: > 0 })
        {
            throw new NotSupportedException($"{name}: morph targets are not supported.");
        }
        // A missing material is allowed and passed on as null; only a given index is
        // range-checked.
        if (primitive.Material is int materialIndex
            && (materialIndex < 0 || materialIndex >= materialCount))
        {
            throw new InvalidDataException($"{name}: material {materialIndex} is out of range.");
        }

        // Only one set of skin each is supported, and the rest of the sets fail loudly.
        Dictionary<string, int> attributeAccessors = primitive.Attributes ?? [];
        // For example, JOINTS_1 or WEIGHTS_2 fails here before any accessor is read; other
        // attributes such as COLOR_0 are ignored.
        foreach (string attribute in attributeAccessors.Keys)
        {
            if ((attribute.StartsWith("JOINTS_", System.StringComparison.Ordinal)
                || attribute.StartsWith("WEIGHTS_", System.StringComparison.Ordinal))
                && attribute is not ("JOINTS_0" or "WEIGHTS_0"))
            {
                throw new NotSupportedException($"{name}: {attribute} is not supported; only one set of joints and weights is.");
            }
        }
        // POSITION and NORMAL are both required because every vertex record carries both.
        if (!attributeAccessors.TryGetValue("POSITION", out int positionAccessor))
        {
            throw new NotSupportedException($"{name}: primitives without POSITION are not supported.");
        }
        if (!attributeAccessors.TryGetValue("NORMAL", out int normalAccessor))
        {
            throw new NotSupportedException($"{name}: primitives without NORMAL are not supported.");
        }
        bool hasSkin = attributeAccessors.TryGetValue("JOINTS_0", out int jointsAccessor);
        bool hasWeights = attributeAccessors.TryGetValue("WEIGHTS_0", out int weightsAccessor);
        // Having one without the other is malformed rather than unsupported, hence
        // InvalidDataException.
        if (hasSkin != hasWeights)
        {
            throw new InvalidDataException($"{name}: JOINTS_0 and WEIGHTS_0 must be both present or both absent.");
        }

        // A primitive without JOINTS_0 has no skin at all, not one that moves nothing.
        bool hasTexCoord = attributeAccessors.TryGetValue("TEXCOORD_0", out int texCoordAccessor);

        // Primitives that use the same accessors share the same arrays.
        var verticesKey = (positionAccessor, normalAccessor, hasTexCoord ? texCoordAccessor : default(int?));
        // The key's third item is null without TEXCOORD_0, so a primitive with texture coordinates
        // never reuses vertices built without them.
        if (!shared.Vertices.TryGetValue(verticesKey, out PositionTextureNormalVertex[]? vertices))
        {
            vertices = ReadVertices(name, positionAccessor, normalAccessor, verticesKey.Item3, accessors);
            shared.Vertices.Add(verticesKey, vertices);
        }
        // The vertex count comes from the position accessor, through ReadVertices.
        int vertexCount = vertices.Length;

        SkinVertex[]? skin = null;
        // The value stays -1 when there is no skin.
        int highestBone = -1;
        if (hasSkin)
        {
            if (!shared.Skins.TryGetValue((jointsAccessor, weightsAccessor), out var skinData))
            {
                skinData = ReadSkin(name, jointsAccessor, weightsAccessor, accessors);
                shared.Skins.Add((jointsAccessor, weightsAccessor), skinData);
            }
            // This is checked here as well as in ReadSkin because a cached skin may be paired with
            // a different vertex array.
            CheckCount(name, "JOINTS_0 and WEIGHTS_0", skinData.Item1.Length, vertexCount);
            (skin, highestBone) = skinData;
        }

        IndexArrays indices;
        if (primitive.Indices is int indexAccessor)
        {
            if (!shared.Indices.TryGetValue(indexAccessor, out var indexData))
            {
                indexData = ReadIndices(name, indexAccessor, accessors);
                shared.Indices.Add(indexAccessor, indexData);
            }
            // The cached biggest index is compared for each primitive: a biggest index of 99 fails
            // with 99 vertices and passes with 100.
            if (indexData.Item2 >= vertexCount)
            {
                throw new InvalidDataException($"{name}: index {indexData.Item2} is out of range for {vertexCount} vertices.");
            }
            indices = indexData.Item1;
        }
        else
        {
            // Without indices, every three vertices form a triangle, so 9 vertices give 3
            // triangles and 10 vertices fail.
            if (vertexCount % 3 != 0)
            {
                throw new InvalidDataException($"{name}: {vertexCount} vertices without indices do not form whole triangles.");
            }
            // Sequential index arrays depend only on the count, so all primitives with equal
            // vertex counts share one.
            if (!shared.SequentialIndices.TryGetValue(vertexCount, out indices))
            {
                indices = CreateSequentialIndices(vertexCount, name, accessors);
                shared.SequentialIndices.Add(vertexCount, indices);
            }
        }

        // Exactly one of Indices16 and Indices32 is non-null.
        return new PrimitiveData(vertices, skin, indices.Indices16, indices.Indices32, primitive.Material, highestBone);
    }

    /// <summary>Reads the vertices out of the attribute accessors.</summary>
    private static PositionTextureNormalVertex[] ReadVertices(string name, int positionAccessor, int normalAccessor, int? texCoordAccessor, AccessorReader accessors)
    {
        float[] positions = accessors.ReadFloats(positionAccessor, AccessorUse.Position);
        // Integer division, since each position has three floats.
        int vertexCount = positions.Length / 3;
        float[] normals = accessors.ReadFloats(normalAccessor, AccessorUse.Normal);
        // The normal count is checked against the positions, and the texture coordinate count
        // likewise, with two floats each.
        CheckCount(name, "NORMAL", normals.Length / 3, vertexCount);
        float[]? texCoords = null;
        if (texCoordAccessor is int texCoordIndex)
        {
            texCoords = accessors.ReadFloats(texCoordIndex, AccessorUse.TexCoord);
            CheckCount(name, "TEXCOORD_0", texCoords.Length / 2, vertexCount);
        }

        // The byte size of the new vertex array is reported to Charge, with the primitive's name,
        // before the array is allocated.
        accessors.Charge((long)vertexCount * Unsafe.SizeOf<PositionTextureNormalVertex>(), name);
        var vertices = new PositionTextureNormalVertex[vertexCount];
        for (int i = 0; i < vertexCount; i++)
        {
            var position = new Vector3(positions[i * 3], positions[i * 3 + 1], positions[i * 3 + 2]);
            // The normal goes through GltfValues.Normalize as a direction with W 0, labelled with
            // its vertex for errors, and only X, Y and Z are kept.
            Vector4 normal = GltfValues.Normalize(
                new Vector4(new Vector3(normals[i * 3], normals[i * 3 + 1], normals[i * 3 + 2]), 0),
                name, $"the normal of vertex {i}");
            // Without TEXCOORD_0, every vertex gets (0, 0).
            var texcoord = texCoords == null ? Vector2.Zero : new Vector2(texCoords[i * 2], texCoords[i * 2 + 1]);
            vertices[i] = new PositionTextureNormalVertex(position, texcoord, new Vector3(normal.X, normal.Y, normal.Z));
        }
        return vertices;
    }

    /// <summary>Reads the attribute arrays of the joints and the weights.</summary>
    /// <returns>The array and the highest bone index used.</returns>
    private static (SkinVertex[], int) ReadSkin(string name, int jointsAccessor, int weightsAccessor, AccessorReader accessors)
    {
        uint[] joints = accessors.ReadIntegers(jointsAccessor, AccessorUse.Joints).Values;
        float[] weights = accessors.ReadFloats(weightsAccessor, AccessorUse.Weights);
        // Each vertex has four joints and four weights.
        int vertexCount = joints.Length / 4;
        CheckCount(name, "WEIGHTS_0", weights.Length / 4, vertexCount);

        accessors.Charge((long)vertexCount * Unsafe.SizeOf<SkinVertex>(), name);
        var skin = new SkinVertex[vertexCount];
        int highestBone = -1;
        for (int i = 0; i < vertexCount; i++)
        {
            var raw = new Vector4(weights[i * 4], weights[i * 4 + 1], weights[i * 4 + 2], weights[i * 4 + 3]);
            // A negative weight is refused before the sum is taken, so mixed signs cannot cancel
            // out to a small sum.
            if (raw.X < 0 || raw.Y < 0 || raw.Z < 0 || raw.W < 0)
            {
                throw new InvalidDataException($"{name}: vertex {i} has a negative weight.");
            }
            // The sum is taken in double; a sum below 1e-12, e.g. all zeros, is refused because
            // the weights are divided by it below.
            double sum = (double)raw.X + raw.Y + raw.Z + raw.W;
            if (sum < 1e-12f)
            {
                throw new InvalidDataException($"{name}: the weights of vertex {i} sum to 0.");
            }
            // Joints are stored as ushort, and the highest one over all vertices is returned and
            // cached along with the array.
            ushort a = (ushort)joints[i * 4], b = (ushort)joints[i * 4 + 1], c = (ushort)joints[i * 4 + 2], d = (ushort)joints[i * 4 + 3];
            highestBone = System.Math.Max(highestBone, System.Math.Max(System.Math.Max(a, b), System.Math.Max(c, d)));
            // Weights are divided by their sum so they add up to 1, e.g. (0.5, 0.5, 0.5, 0.5) sums
            // to 2 and becomes (0.25, 0.25, 0.25, 0.25).
            var normalized = new Vector4((float)(raw.X / sum), (float)(raw.Y / sum), (float)(raw.Z / sum), (float)(raw.W / sum));
            skin[i] = new SkinVertex(a, b, c, d, normalized);
        }
        return (skin, highestBone);
    }

    /// <summary>Reads the indices of the primitive.</summary>
    /// <returns>The indices and the biggest one used.</returns>
    /// <remarks>16-bit indices may not hold their primitive restart value of 65535; 32-bit indices may.</remarks>
    private static (IndexArrays, uint) ReadIndices(string name, int indexAccessor, AccessorReader accessors)
    {
        IntegerAccessorData indexData = accessors.ReadIntegers(indexAccessor, AccessorUse.Indices);
        uint[] indices = indexData.Values;
        // A count not divisible by 3, such as 7 indices, is refused.
        if (indices.Length % 3 != 0)
        {
            throw new InvalidDataException($"{name}: {indices.Length} indices do not form whole triangles.");
        }
        // 5125 is the component type of unsigned 32-bit integers.
        bool is32 = indexData.ComponentType == AccessorReader.UnsignedInt;
        uint highest = 0;
        foreach (uint index in indices)
        {
            // Only indices that are not 32-bit are checked for 65535; 32-bit indices accept that
            // value.
            if (!is32 && index == 65535)
            {
                throw new InvalidDataException($"{name}: index {index} is the primitive restart value of 16-bit indices.");
            }
            highest = System.Math.Max(highest, index);
        }

        // 32-bit indices keep the array returned by ReadIntegers, with no copy and no charge.
        if (is32)
        {
            return (new IndexArrays(null, indices), highest);
        }

        // Create a 16-bit indices array.
        accessors.Charge(indices.Length * 2L, name);
        // The remaining indices are converted into a new ushort array, charged above at 2 bytes
        // per index, e.g. 12 bytes for 6 indices.
        return (new IndexArrays(Array.ConvertAll(indices, index => (ushort)index), null), highest);
    }

    /// <summary>Creates the indices of sequential vertices.</summary>
    /// <remarks>16-bit indices are used unless the vertex count does not fit in them.</remarks>
    private static IndexArrays CreateSequentialIndices(int vertexCount, string name, AccessorReader accessors)
    {
        // This limit keeps every sequential 16-bit index below 65535: 65535 vertices give indices
        // 0..65534, while 65536 vertices switch to 32 bits.
        bool use16Bit = vertexCount <= ushort.MaxValue;
        // The array is charged at 2 or 4 bytes per vertex before it is allocated.
        accessors.Charge((long)vertexCount * (use16Bit ? sizeof(ushort) : sizeof(uint)), name);
        if (use16Bit)
        {
            var sequentialIndices = new ushort[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                sequentialIndices[i] = (ushort)i;
            }
            return new IndexArrays(sequentialIndices, null);
        }
        var sequential32 = new uint[vertexCount];
        for (int i = 0; i < vertexCount; i++)
        {
            sequential32[i] = (uint)i;
        }
        return new IndexArrays(null, sequential32);
    }

    /// <summary>Fails if an attribute array does not have one element per vertex.</summary>
    private static void CheckCount(string name, string attribute, int count, int vertexCount)
    {
        // The message gives both counts, e.g. NORMAL with 10 elements against POSITION with 12.
        if (count != vertexCount)
        {
            throw new InvalidDataException($"{name}: {attribute} has {count} elements, but POSITION has {vertexCount}.");
        }
    }
}

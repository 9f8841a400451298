/*
 * Tests glTF model loading. A GLB is assembled in memory from a JSON document and a packed binary
 * buffer, written beside the test binaries, and loaded through the app's model loader onto the
 * stub GPU device, whose buffers and textures are read back. Other tests feed GltfModelReader
 * malformed files, sample animation channels directly and check how placement matrices decide
 * triangle winding; Glb and Bytes build every file.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using Lormezo.DependencyInjection;
using Lormezo.Gpu;
using Lormezo.Models.Gltf;
using Lormezo.Testing;

namespace Lormezo.Models.Tests;

public class ModelTests
{
    /// <summary>A 2 by 1 PNG: a red pixel, then a green one.</summary>
    private static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAADklEQVR42mP4z8DwHwQBEPgD/VP9jxkAAAAASUVORK5CYII=");

    /// <summary>
    /// A textured triangle skinned to the middle of three nodes, whose rotation turns 90 degrees about
    /// Z over one second.
    /// </summary>
    private const string TriangleJson = """
        {"asset":{"version":"2.0"},"scene":0,"scenes":[{"nodes":[0]}],
        "nodes":[{"name":"root","translation":[1,0,0],"children":[1]},{"children":[2]},{"mesh":0,"skin":0}],
        "meshes":[{"primitives":[{"attributes":{"POSITION":0,"NORMAL":1,"TEXCOORD_0":2,"JOINTS_0":3,"WEIGHTS_0":4},"indices":5,"material":0}]}],
        "skins":[{"joints":[1]}],
        "materials":[{"pbrMetallicRoughness":{"baseColorTexture":{"index":0}}}],
        "textures":[{"source":0,"sampler":0}],"samplers":[{"magFilter":9728,"wrapS":33071}],
        "images":[{"bufferView":1,"mimeType":"image/png"}],
        "animations":[{"channels":[{"sampler":0,"target":{"node":1,"path":"rotation"}}],"samplers":[{"input":6,"output":7}]}],
        "accessors":[
          {"bufferView":0,"byteOffset":0,"componentType":5126,"count":3,"type":"VEC3"},
          {"bufferView":0,"byteOffset":36,"componentType":5126,"count":3,"type":"VEC3"},
          {"bufferView":0,"byteOffset":72,"componentType":5126,"count":3,"type":"VEC2"},
          {"bufferView":0,"byteOffset":96,"componentType":5121,"count":3,"type":"VEC4"},
          {"bufferView":0,"byteOffset":108,"componentType":5126,"count":3,"type":"VEC4"},
          {"bufferView":0,"byteOffset":156,"componentType":5123,"count":3,"type":"SCALAR"},
          {"bufferView":0,"byteOffset":164,"componentType":5126,"count":2,"type":"SCALAR"},
          {"bufferView":0,"byteOffset":172,"componentType":5126,"count":2,"type":"VEC4"}],
        "bufferViews":[{"buffer":0,"byteLength":204},{"buffer":0,"byteOffset":204,"byteLength":71}],
        "buffers":[{"byteLength":275}]}
        """;

    /// <summary>
    /// Expected vertices pair each position with the texture coordinate and normal the binary
    /// buffer gives that vertex.
    /// </summary>
    private static readonly PositionTextureNormalVertex[] Vertices =
    [
        new(Vector3.Zero, Vector2.Zero, Vector3.UnitZ),
        new(Vector3.UnitX, Vector2.UnitX, Vector3.UnitZ),
        new(Vector3.UnitY, Vector2.UnitY, Vector3.UnitZ),
    ];

    [Fact]
    public void AGlbLoadsOntoTheDeviceAndAnInstanceAnimates()
    {
        // The rotation keyframe (0, 0, s, s) is the unit quaternion for 90 degrees about Z, since
        // s is both the sine and the cosine of 45 degrees.
        var s = MathF.Sqrt(.5f);
        var binary = new List<byte>();
        // Positions, normals and texture coordinates; joints; weights; indices; keyframe times and
        // rotations; the image.
        binary.AddRange(Bytes<float>([0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1]));
        // Joints take one byte per component, as accessor offsets 96 and 108 show. These twelve
        // zero bytes bind every vertex to joint 0, the skin's only joint.
        binary.AddRange(new byte[12]);
        binary.AddRange(Bytes<float>([1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0]));
        // The fourth index is padding: the accessor reads only three, and the two extra bytes
        // bring the keyframe times to offset 164, a multiple of 4.
        binary.AddRange(Bytes<ushort>([0, 1, 2, 0]));
        binary.AddRange(Bytes<float>([0, 1, 0, 0, 0, 1, 0, 0, s, s]));
        binary.AddRange(Png);
        // The data is 96 + 12 + 48 + 8 + 40 bytes plus the 71-byte image, 275 in all, as the
        // JSON's buffer and views declare; Glb pads the chunk to 276.
        File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "triangle.glb"), Glb(TriangleJson, [.. binary]));

        var builder = TestApp.CreateBuilder();
        builder.RegisterModelLoading();
        using var app = builder.Build();
        var provider = app.Services;
        var device = provider.GetRequiredService<StubGpuDevice>();
        var model = provider.GetRequiredService<IModelLoader>().Load("triangle.glb");

        var primitive = Assert.Single(Assert.Single(model.Meshes).Primitives);
        Assert.Equal(Vertices, device.ReadVertexBuffer(primitive.Vertices));
        Assert.Equal([0u, 1u, 2u], device.ReadIndexBuffer(primitive.Indices));
        Assert.All(device.ReadVertexBuffer(primitive.Skin!), vertex => Assert.Equal(Vector4.UnitX, vertex.Weights));
        var texture = Assert.Single(model.Materials).BaseColorTexture!;
        // The two pixels come back as RGBA bytes in pixel order, and the base color texture is
        // created in an sRGB format.
        Assert.Equal([255, 0, 0, 255, 0, 255, 0, 255], device.ReadTexture(texture.Texture));
        Assert.Equal(TextureFormat.R8G8B8A8UnormSrgb, texture.Texture.Format);
        // The JSON sampler's filter and wrap codes are expected to map to nearest filtering and
        // edge clamping, with a max LOD of 1000.
        Assert.Equal((TextureFilter.Nearest, SamplerAddressMode.ClampToEdge, 1000f), (texture.Sampler.MagFilter, texture.Sampler.AddressModeU, texture.Sampler.MaxLod));

        var instance = provider.GetRequiredService<ModelInstanceFactory>().Create(model);
        instance.Animate(model.Animations[0], TimeSpan.FromSeconds(.5));
        // Halfway through the one-second key span the rotation is 45 degrees. The skin gives no
        // inverse bind matrices, so the joint matrix is expected to be that local rotation
        // followed by the root's translation, composed left to right as row vectors.
        var expected = Matrix4x4.CreateRotationZ(MathF.PI / 4) * Matrix4x4.CreateTranslation(1, 0, 0);
        var joint = instance.GetJointMatrices(0)[0];
        for (var i = 0; i < 16; i++)
            Assert.Equal(expected[i / 4, i % 4], joint[i / 4, i % 4], 1e-5f);
        Assert.Equal([joint], device.ReadStorageBuffer(instance.GetJointBuffer(0)));

        model.Dispose();
        // A second Dispose must be harmless; afterwards the model's vertex buffer and texture both
        // read as disposed.
        model.Dispose();
        Assert.Throws<ObjectDisposedException>(() => device.ReadVertexBuffer(primitive.Vertices));
        Assert.Throws<ObjectDisposedException>(() => device.ReadTexture(texture.Texture));
    }

    [Fact]
    public void APlainGltfDocumentIsReadWithItsHierarchy()
    {
        var model = GltfModelReader.Read(Encoding.UTF8.GetBytes(
            """{"asset":{"version":"2.0"},"nodes":[{"children":[1]},{"name":"leaf"}],"scenes":[{"nodes":[0]}]}"""));

        // With no mesh data the reader still builds the node tree: parents come before children, a
        // missing name reads as empty and a scene root has no parent.
        Assert.Equal<int>([0, 1], model.ParentFirstOrder);
        Assert.Equal("", model.Nodes[0].Name);
        Assert.Null(model.Nodes[0].Parent);
        Assert.Equal(0, model.Nodes[1].Parent);
    }

    [Theory]
    [InlineData(100, 0)] // longer than the file
    [InlineData(10, 2)] // not a multiple of 4
    public void ATruncatedOrMisalignedChunkIsRejected(int declared, int trailing)
    {
        // The 8-byte binary chunk ends the file, so its length word sits 16 bytes before the end,
        // ahead of any trailing bytes. The total at offset 8 is rewritten so only the chunk length
        // is wrong; 10 with two trailing bytes fits the file but is not 4-aligned.
        byte[] file = [.. Glb("""{"asset":{"version":"2.0"}}""", new byte[8]), .. new byte[trailing]];
        BitConverter.TryWriteBytes(file.AsSpan(8), file.Length);
        BitConverter.TryWriteBytes(file.AsSpan(file.Length - trailing - 16), declared);

        Assert.Throws<InvalidDataException>(() => GltfModelReader.Read(file));
    }

    [Theory]
    [InlineData(typeof(InvalidDataException), "past the 12-byte buffer view", """
        "accessors":[{"bufferView":0,"componentType":5126,"count":2,"type":"VEC3"}],
        "bufferViews":[{"buffer":0,"byteLength":12}],"buffers":[{"byteLength":12}],
        "meshes":[{"primitives":[{"attributes":{"POSITION":0,"NORMAL":0}}]}]
        """)]
    [InlineData(typeof(NotSupportedException), "external", """ "buffers":[{"uri":"triangle.bin","byteLength":12}] """)]
    [InlineData(typeof(NotSupportedException), "requires the extensions", """ "extensionsRequired":["KHR_draco_mesh_compression"] """)]
    public void AnAccessorOutOfItsViewAnExternalBufferAndRequiredExtensionsAreRejected(Type exception, string message, string properties)
    {
        // Each case's properties are spliced in after the asset object. The 12 zero bytes give the
        // binary chunk content, so the first case fails only because its accessor runs past its
        // view.
        var file = Glb("""{"asset":{"version":"2.0"},""" + properties + "}", new byte[12]);

        Assert.Contains(message, Assert.Throws(exception, () => GltfModelReader.Read(file)).Message);
    }

    [Fact]
    public void StepHoldsTheEarlierKeyAndCubicSplineUsesEachKeysTangents()
    {
        var step = new AnimationChannel(0, AnimationPath.Translation, AnimationInterpolation.Step, [0, 1], [0, 0, 0, 2, 0, 0]);
        // Per key: in-tangent, value, out-tangent. Only key 0's out-tangent and key 1's in-tangent
        // shape the curve between them.
        var cubic = new AnimationChannel(0, AnimationPath.Translation, AnimationInterpolation.CubicSpline, [0, 2],
            [5, 0, 0, 0, 0, 0, 1, 0, 0,
             0, 0, 0, 1, 0, 0, 7, 0, 0]);

        // Step holds key 0's value right up to key 1's time and switches exactly at it.
        Assert.Equal(0, step.Sample(.99f).X);
        Assert.Equal(2, step.Sample(1).X);
        // Hermite at t = 0.5 over an interval of 2: 0.5 * 1 + 0.125 * (2 * 1) = 0.75.
        Assert.Equal(.75f, cubic.Sample(1).X, 1e-6f);
    }

    [Fact]
    public void AMirroredPlacementFlipsTheWinding()
    {
        var mirror = Matrix4x4.CreateScale(-1, 1, 1);

        Assert.Equal(Winding.CounterClockwise, ModelInstance.GetWinding(Matrix4x4.Identity));
        Assert.Equal(Winding.Clockwise, ModelInstance.GetWinding(mirror));
        // A mirrored placement turns a set of unmirrored joints clockwise, and a uniform scale of
        // 2 does not change orientation; a set holding one mirrored joint under an unmirrored
        // placement reads as Mixed.
        Assert.Equal(Winding.Clockwise, ModelInstance.GetWinding([Matrix4x4.Identity, Matrix4x4.CreateScale(2)], mirror));
        Assert.Equal(Winding.Mixed, ModelInstance.GetWinding([Matrix4x4.Identity, mirror], Matrix4x4.Identity));
    }

    private static byte[] Bytes<T>(ReadOnlySpan<T> values) where T : unmanaged => MemoryMarshal.AsBytes(values).ToArray();

    /// <summary>Writes a GLB file of a JSON chunk and a binary chunk, each padded to 4 bytes.</summary>
    private static byte[] Glb(string json, byte[] binary)
    {
        // Padding counts characters, which equal UTF-8 bytes only for ASCII JSON, as all of it
        // here is; the spaces PadRight adds are valid JSON whitespace. For example, the
        // 27-character asset-only document pads to 28.
        var jsonChunk = Encoding.UTF8.GetBytes(json.PadRight((json.Length + 3) / 4 * 4));
        byte[] binaryChunk = [.. binary, .. new byte[(4 - binary.Length % 4) % 4]];
        // The 12-byte header (magic, version 2, total length) and the two 8-byte chunk headers
        // (length, type) make up the 28 added to the chunk sizes.
        return [.. Bytes<uint>([0x46546C67, 2, (uint)(28 + jsonChunk.Length + binaryChunk.Length), (uint)jsonChunk.Length, 0x4E4F534A]),
            .. jsonChunk, .. Bytes<uint>([(uint)binaryChunk.Length, 0x004E4942]), .. binaryChunk];
    }
}

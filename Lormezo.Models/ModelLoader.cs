/*
 * Loads a glTF model from a content path and turns it into a Model backed by GPU resources. Load
 * reads the whole stream into bytes, parses them with GltfModelReader, then uploads meshes before
 * materials. Every created GPU object goes into one ResourceScope. Both upload steps reuse GPU
 * objects when parsed data shares the same arrays or image memory. The Model keeps the parsed
 * node, scene, skin and animation data and takes the resources the scope releases.
 */
using System.Collections.Immutable;
using Lormezo.Content;
using Lormezo.Gpu;
using Lormezo.Models.Gltf;

namespace Lormezo.Models;

public sealed class ModelLoader : IModelLoader
{
    /// <summary>
    /// Injected once and used by every Load call: the stream source, the image decoder and the GPU
    /// allocator.
    /// </summary>
    private readonly ContentSource _contentSource;
    private readonly IImageDecoder _imageDecoder;
    private readonly GpuMemorySystem _gpuMemorySystem;

    public ModelLoader(
        ContentSource contentSource,
        IImageDecoder imageDecoder,
        GpuMemorySystem gpuMemorySystem)
    {
        _contentSource = contentSource;
        _imageDecoder = imageDecoder;
        _gpuMemorySystem = gpuMemorySystem;
    }

    /// <summary>
    /// The whole file is read into memory before parsing.
    /// </summary>
    public Model Load(ReadOnlySpan<char> path)
    {
        byte[] bytes;
        using (var stream = _contentSource.OpenStream(path))
        {
            // The buffer is sized from stream.Length, so the stream must report its length up
            // front. ReadExactly throws if the stream ends before the buffer is full.
            bytes = new byte[stream.Length];
            stream.ReadExactly(bytes);
        }
        var document = GltfModelReader.Read(bytes);
        // Uploads register in the scope. On success, Release hands them to the model, so the
        // finally block only frees them when the load failed.
        var resources = new ResourceScope();
        try
        {
            var meshes = UploadMeshes(document.Meshes, resources);
            var materials = UploadMaterials(document.Materials, document.Images, resources);
            return new Model(
                document.Nodes,
                document.ParentFirstOrder,
                document.Scenes,
                document.DefaultScene,
                meshes,
                materials,
                document.Skins,
                document.Animations,
                resources.Release());
        }
        finally
        {
            resources.Dispose();
        }
    }

    /// <summary>
    /// Returns one ModelMesh per MeshData, in input order. Each builder is created with its exact
    /// final count, so MoveToImmutable succeeds; it would throw if the count differed from the
    /// capacity.
    /// </summary>
    private ImmutableArray<ModelMesh> UploadMeshes(
        ImmutableArray<MeshData> meshData,
        ResourceScope scope)
    {
        // These caches are keyed by array reference, so primitives sharing the same arrays also
        // share one GPU buffer.
        var vertexBuffers = new Dictionary<PositionTextureNormalVertex[], GpuVertexBuffer<PositionTextureNormalVertex>>();
        var skinBuffers = new Dictionary<SkinVertex[], GpuVertexBuffer<SkinVertex>>();
        // Keyed by object so that either index width fits one dictionary. Arrays compare by
        // reference here, so equal contents in separate arrays still upload twice.
        var indexBuffers = new Dictionary<object, GpuIndexBuffer>();
        var meshes = ImmutableArray.CreateBuilder<ModelMesh>(meshData.Length);

        foreach (var mesh in meshData)
        {
            var primitives = ImmutableArray.CreateBuilder<ModelPrimitive>(mesh.Primitives.Length);
            foreach (var primitive in mesh.Primitives)
            {
                if (!vertexBuffers.TryGetValue(primitive.Vertices, out var vertices))
                {
                    vertices = scope.Add(_gpuMemorySystem.CreateVertexBuffer<PositionTextureNormalVertex>(primitive.Vertices));
                    vertexBuffers.Add(primitive.Vertices, vertices);
                }

                GpuVertexBuffer<SkinVertex>? skin = null;
                // Skin stays null for unskinned primitives. On a cache hit, TryGetValue fills skin
                // with the shared buffer, and the upload is skipped.
                if (primitive.Skin is { } skinVertices &&
                    !skinBuffers.TryGetValue(skinVertices, out skin))
                {
                    skin = scope.Add(_gpuMemorySystem.CreateVertexBuffer<SkinVertex>(skinVertices));
                    skinBuffers.Add(skinVertices, skin);
                }

                // A primitive has 16-bit or 32-bit indices, and whichever is present serves as the
                // cache key.
                var indexKey = (object?)primitive.Indices16 ?? primitive.Indices32;
                // If a primitive has neither index array, the key is null and TryGetValue throws,
                // which ends the load and frees earlier uploads.
                if (!indexBuffers.TryGetValue(indexKey, out var indices))
                {
                    // The 16-bit check is repeated to pick the matching CreateIndexBuffer
                    // overload; otherwise the 32-bit array must be set.
                    indices = scope.Add(primitive.Indices16 is { } indices16
                        ? _gpuMemorySystem.CreateIndexBuffer(indices16)
                        : _gpuMemorySystem.CreateIndexBuffer(primitive.Indices32!));
                    indexBuffers.Add(indexKey, indices);
                }

                primitives.Add(new ModelPrimitive(
                    vertices,
                    skin,
                    indices,
                    primitive.Material));
            }
            meshes.Add(new ModelMesh(mesh.Name, primitives.MoveToImmutable()));
        }

        return meshes.MoveToImmutable();
    }

    /// <summary>
    /// Only the base color image becomes a texture. Its index selects from the document's images,
    /// and an out-of-range index throws.
    /// </summary>
    private ImmutableArray<ModelMaterial> UploadMaterials(
        ImmutableArray<MaterialData> materialData,
        ImmutableArray<ReadOnlyMemory<byte>> images,
        ResourceScope scope)
    {
        // Images with the same byte memory are decoded and uploaded once. The decoded image is
        // freed right after upload.
        var textures = new Dictionary<ReadOnlyMemory<byte>, Gpu.Texture>();
        var materials = ImmutableArray.CreateBuilder<ModelMaterial>(materialData.Length);
        foreach (var material in materialData)
        {
            ModelTexture? baseColorTexture = null;
            if (material.BaseColorImage is int imageIndex)
            {
                var data = images[imageIndex];
                // ReadOnlyMemory equality compares the backing object, offset and length, not the
                // bytes, so identical images stored separately upload twice.
                if (!textures.TryGetValue(data, out var texture))
                {
                    using var image = _imageDecoder.Decode(data.Span);
                    // The sRGB format makes the GPU convert the stored color to linear values when
                    // sampling.
                    texture = scope.Add(_gpuMemorySystem.CreateTexture(
                        image,
                        TextureFormat.R8G8B8A8UnormSrgb));
                    textures.Add(data, texture);
                }
                // A shared texture is paired with each material's own sampler, so two materials
                // can sample one texture differently.
                baseColorTexture = new ModelTexture(texture, material.BaseColorSampler);
            }

            materials.Add(new ModelMaterial(
                material.Name,
                material.BaseColorFactor,
                baseColorTexture,
                material.AlphaMode,
                material.AlphaCutoff,
                material.DoubleSided));
        }
        return materials.MoveToImmutable();
    }
}

// The DTOs below mirror the glTF 2.0 JSON, with values deliberately typed loosely.
#pragma warning disable CA1819 // Properties should not return arrays
namespace Lormezo.Models.Gltf;

/// <summary>The root of a parsed glTF 2.0 asset. Every reference is the array index of the object it points at; the references themselves are checked where they are resolved to typed values.</summary>
internal sealed record GltfRootDto
{
    /// <summary>
    /// Every member is nullable so a missing JSON property deserializes as null and is reported
    /// where it is used, not by the serializer.
    /// </summary>
    public GltfAssetDto? Asset { get; init; }

    /// <summary>Extensions the asset requires a consumer to understand, before anything else: an unknown one means the shape of everything below is not to be trusted, whatever the version says.</summary>
    public string[]? ExtensionsRequired { get; init; }

    /// <summary>
    /// The default scene index; null leaves the choice of scene open.
    /// </summary>
    public int? Scene { get; init; }
    public GltfSceneDto[]? Scenes { get; init; }
    public GltfNodeDto[]? Nodes { get; init; }
    public GltfMeshDto[]? Meshes { get; init; }
    public GltfSkinDto[]? Skins { get; init; }
    public GltfAnimationDto[]? Animations { get; init; }

    /// <summary>Materials, textures and images keep their position in the document, which is what the primitives and the textures refer to.</summary>
    public GltfMaterialDto[]? Materials { get; init; }
    public GltfTextureDto[]? Textures { get; init; }
    public GltfImageDto[]? Images { get; init; }
    public GltfSamplerDto[]? Samplers { get; init; }
    public GltfAccessorDto[]? Accessors { get; init; }
    public GltfBufferViewDto[]? BufferViews { get; init; }

    /// <summary>
    /// In a GLB file the binary chunk stands in for the first buffer; the DTO itself does not
    /// distinguish it.
    /// </summary>
    public GltfBufferDto[]? Buffers { get; init; }
}

internal sealed record GltfAssetDto
{
    /// <summary>
    /// Kept as a string, so a malformed version reaches the check as text rather than failing
    /// deserialization.
    /// </summary>
    public string? Version { get; init; }

    /// <summary>The minimum glTF version a consumer must support; when present it is more precise than <see cref="Version"/>, which claims compatibility rather than requiring it.</summary>
    public string? MinVersion { get; init; }
}

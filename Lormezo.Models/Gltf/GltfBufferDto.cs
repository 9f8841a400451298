namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF buffer. A buffer without Uri is the GLB binary chunk.
/// </summary>
internal sealed record GltfBufferDto
{
    public string? Uri { get; init; }
    public long? ByteLength { get; init; }
}

/// <summary>
/// glTF buffer view: a range of bytes of one buffer.
/// </summary>
internal sealed record GltfBufferViewDto
{
    public int? Buffer { get; init; }
    public long? ByteOffset { get; init; }
    public long? ByteLength { get; init; }
    public int? ByteStride { get; init; }
}

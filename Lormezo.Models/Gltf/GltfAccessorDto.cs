using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF accessor describing a contiguous typed view into a buffer.
/// </summary>
internal sealed record GltfAccessorDto
{
    public int? BufferView { get; init; }
    /// <summary>
    /// Null means the property was absent from the file. glTF then treats offset as 0 and
    /// normalized as false.
    /// </summary>
    public long? ByteOffset { get; init; }
    public int? ComponentType { get; init; }
    public bool? Normalized { get; init; }
    /// <summary>
    /// Count is the number of elements, not bytes or components.
    /// </summary>
    public long? Count { get; init; }
    public string? Type { get; init; }
    public GltfSparseDto? Sparse { get; init; }
}

/// <summary>
/// glTF sparse storage of an accessor; only its presence is read.
/// </summary>
internal sealed record GltfSparseDto;

/*
 * Holds one glTF image, sourced from either a URI or a buffer view with MIME type.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lormezo.Models.Gltf;

/// <summary>
/// glTF image payload.
/// </summary>
internal sealed record GltfImageDto
{
    public string? Uri { get; init; }
    public string? MimeType { get; init; }
    public int? BufferView { get; init; }
}

using System.Collections.Immutable;

namespace Lormezo.ShaderCommon;

/// <summary>
/// The element size in bytes of each storage buffer a shader binds, by slot; 0 for a buffer read as
/// raw bytes rather than as structured elements.
/// </summary>
public readonly record struct StorageBufferElementSizes(ImmutableArray<uint> Sizes);

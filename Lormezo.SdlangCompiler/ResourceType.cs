namespace Lormezo.SdlangCompiler;

/// <summary>
/// The kind of resource a shader binding refers to.
/// </summary>
enum ResourceType
{
    Sampler,
    StorageTexture,
    StorageBuffer,
    UniformBuffer,
}

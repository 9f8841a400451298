using Lormezo.Gpu;

namespace Lormezo.Testing;

/// <summary>
/// A texture bound together with the sampler used to read it.
/// </summary>
///
/// <param name="Texture">The texture.</param>
/// <param name="Sampler">The sampler.</param>
public readonly record struct StubSamplerBinding(Texture Texture, Sampler Sampler);
